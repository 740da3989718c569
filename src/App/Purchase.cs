using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace UnityGame.App
{
	/// <summary>
	/// 課金: buys a product through Unity IAP's codeless store; the store's answer comes to the
	/// IAPListener on this object, and the callback runs only when the product is paid.
	/// </summary>
	public class Purchase : MonoBehaviour
	{
		public void Buy(string productId, UnityAction onBought)
		{
			var listener = GetComponent<IAPListener>();
			UnityAction<Product> succeeded = null;
			UnityAction<Product, PurchaseFailureReason> failed = null;
			UnityAction end = () =>
			{
				listener.onPurchaseComplete.RemoveListener(succeeded);
				listener.onPurchaseFailed.RemoveListener(failed);
			};
			succeeded = x =>
			{
				if (x.definition.id != productId) return;
				end();
				onBought?.Invoke();
			};
			failed = (x, reason) =>
			{
				if (x.definition.id != productId) return;
				end();
				Debug.Log(string.Format("Purchase {0} failed: {1}", productId, reason));
			};
			listener.onPurchaseComplete.AddListener(succeeded);
			listener.onPurchaseFailed.AddListener(failed);
			CodelessIAPStoreListener.Instance.InitiatePurchase(productId);
		}
	}
}
