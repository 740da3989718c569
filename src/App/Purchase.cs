using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace UnityGame.App
{
	/// <summary>
	/// 課金: buys a product through Unity IAP's codeless store; the callback runs only when the
	/// store reports the product paid.
	/// </summary>
	public class Purchase : MonoBehaviour
	{
		public void Buy(string productId, UnityAction onBought)
		{
			var store = CodelessIAPStoreListener.Instance;
			Action<Product> succeeded = null;
			Action<Product, PurchaseFailureReason> failed = null;
			UnityAction end = () =>
			{
				store.PurchaseSucceeded -= succeeded;
				store.PurchaseFailed -= failed;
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
			store.PurchaseSucceeded += succeeded;
			store.PurchaseFailed += failed;
			store.InitiatePurchase(productId);
		}
	}
}
