// Stand-in for Unity's in-app purchasing service (UnityEngine.Purchasing), a billing service that is not rebuilt
// here. Initialize hands the listener a store that holds the builder's products, and the store answers unpaid:
// every purchase it is asked for ends in the listener's OnPurchaseFailed. Nothing here completes a purchase.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing {

	public enum ProductType { NonConsumable }

	public enum PurchaseProcessingResult { Complete }

	public enum InitializationFailureReason { }

	public enum PurchaseFailureReason { PaymentDeclined }

	public class ProductDefinition {
		public string id { get; }
		public string storeSpecificId { get { return id; } }

		public ProductDefinition(string id) { this.id = id; }
	}

	public class Product {
		public ProductDefinition definition { get; }
		/// <summary>
		/// Always true in this stub, whereas Unity reports whether the store offers the product.
		/// </summary>
		public bool availableToPurchase { get { return true; } }

		public Product(ProductDefinition definition) { this.definition = definition; }
	}

	public class ProductCollection {
		readonly List<Product> products;

		internal ProductCollection(List<Product> products) { this.products = products; }

		public Product WithID(string id) { return products.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs {
		public Product purchasedProduct { get; }

		public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
	}

	public interface IExtensionProvider {
	}

	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreListener {
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public class StandardPurchasingModule {
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder {
		internal readonly List<Product> products = new List<Product>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

		/// <summary>
		/// The product type is ignored in this stub.
		/// </summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type) {
			products.Add(new Product(new ProductDefinition(id)));
			return this;
		}
	}

	public static class UnityPurchasing {
		/// <summary>
		/// Here OnInitialized is called before Initialize returns, whereas in Unity initialization
		/// finishes later and the listener is called back asynchronously.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
			var store = new unpaid_store(listener, builder.products);
			listener.OnInitialized(store, store);
		}

		class unpaid_store : IStoreController, IExtensionProvider {
			readonly IStoreListener listener;

			public unpaid_store(IStoreListener listener, List<Product> products) {
				this.listener = listener;
				this.products = new ProductCollection(products);
			}

			public ProductCollection products { get; }

			public void InitiatePurchase(Product product) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); }
		}
	}
}
