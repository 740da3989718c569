// Stand-in for Unity IAP's codeless store (UnityEngine.Purchasing): a local catalog that answers unpaid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public class CodelessIAPStoreListener
	{
		static CodelessIAPStoreListener _Instance;
		static readonly Dictionary<string, Product> _Products = new Dictionary<string, Product>();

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

		// Raised before InitiatePurchase returns.
		public event Action<Product> PurchaseSucceeded;
		public event Action<Product, PurchaseFailureReason> PurchaseFailed;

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

		public void InitiatePurchase(string productId)
		{
			var product = GetProduct(productId);
			if (!initializationComplete)
			{
				PurchaseFailed?.Invoke(product ?? new Product(productId, string.Empty), PurchaseFailureReason.PurchasingUnavailable);
			}
			else if (product == null)
			{
				PurchaseFailed?.Invoke(new Product(productId, string.Empty), PurchaseFailureReason.ProductUnavailable);
			}
			else if (TestPaysNext)
			{
				TestPaysNext = false;
				PurchaseSucceeded?.Invoke(product);
			}
			else
			{
				PurchaseFailed?.Invoke(product, PurchaseFailureReason.PaymentDeclined);
			}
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
