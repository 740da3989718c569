// Stand-in for Unity IAP's codeless store (UnityEngine.Purchasing): a local catalog that answers unpaid.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public class CodelessIAPStoreListener
	{
		static CodelessIAPStoreListener _Instance;
		static readonly Dictionary<string, Product> _Products = new Dictionary<string, Product>();
		// The IAPListeners that are enabled: each hears every answer.
		readonly List<IAPListener> _Listeners = new List<IAPListener>();

		// The store is ready at once; a test may set false for a store still starting.
		public static bool initializationComplete = true;
		// Stand-in only: the next purchase is paid (then it goes back to false).
		public static bool TestPaysNext;

		static CodelessIAPStoreListener()
		{
			Host.Resetting += () =>
			{
				_Instance = null;
				_Products.Clear();
				initializationComplete = true;
				TestPaysNext = false;
			};
		}

		public static CodelessIAPStoreListener Instance
		{
			get { return _Instance ?? (_Instance = new CodelessIAPStoreListener()); }
		}

		// Stand-in only: puts a product in the store's catalog.
		public static void AddProduct(string productId, string localizedPriceString)
		{
			_Products[productId] = new Product(productId, localizedPriceString);
		}

		// null for a product not in the catalog.
		public Product GetProduct(string productID)
		{
			Product product;
			return _Products.TryGetValue(productID, out product) ? product : null;
		}

		internal void AddListener(IAPListener listener) { _Listeners.Add(listener); }
		internal void RemoveListener(IAPListener listener) { _Listeners.Remove(listener); }

		// The answer reaches the enabled IAPListeners before this returns.
		public void InitiatePurchase(string productId)
		{
			var product = GetProduct(productId);
			if (initializationComplete && product != null && TestPaysNext)
			{
				TestPaysNext = false;
				foreach (var listener in _Listeners.ToArray()) listener.onPurchaseComplete.Invoke(product);
				return;
			}
			var reason = !initializationComplete ? PurchaseFailureReason.PurchasingUnavailable
				: product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PaymentDeclined;
			foreach (var listener in _Listeners.ToArray()) listener.onPurchaseFailed.Invoke(product ?? new Product(productId, string.Empty), reason);
		}
	}

	public class Product
	{
		public Product(string id, string localizedPriceString)
		{
			definition = new ProductDefinition { id = id };
			metadata = new ProductMetadata { localizedPriceString = localizedPriceString };
		}

		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
	}

	public class ProductDefinition
	{
		public string id { get; internal set; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; internal set; }
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		ProductUnavailable,
		PaymentDeclined,
	}
}
