// Stand-in for Unity IAP's codeless IAPListener (UnityEngine.Purchasing): hears the store's answers while enabled.
using UnityEngine.Events;

namespace UnityEngine.Purchasing
{
	public class IAPListener : MonoBehaviour
	{
		public UnityEvent<Product> onPurchaseComplete = new UnityEvent<Product>();
		public UnityEvent<Product, PurchaseFailureReason> onPurchaseFailed = new UnityEvent<Product, PurchaseFailureReason>();

		void OnEnable() { CodelessIAPStoreListener.Instance.AddListener(this); }
		void OnDisable() { CodelessIAPStoreListener.Instance.RemoveListener(this); }
	}
}
