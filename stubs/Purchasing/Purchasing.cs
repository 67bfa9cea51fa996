// Stand-in for the app-store billing service (UnityEngine.Purchasing): products are known from the builder, prices
// come from a host-side table, and every purchase is declined as unpaid unless code among the tests sets Paid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IExtensionProvider { }
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public sealed class ProductDefinition { public string id { get; internal set; } public ProductType type { get; internal set; } }
    public sealed class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; } = "BRL";
    }
    public sealed class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        /// <summary>
        /// This is always true here, whereas Unity IAP reports per product whether the store offers
        /// it.
        /// </summary>
        public bool availableToPurchase => true;
        public bool hasReceipt => receipt != null;
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }
    public sealed class ProductCollection
    {
        internal readonly List<Product> list = new List<Product>();
        public Product[] all => list.ToArray();
        public Product WithID(string id) => list.FirstOrDefault(p => p.definition.id == id);
    }
    public sealed class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public sealed class StandardPurchasingModule { public static StandardPurchasingModule Instance() => new StandardPurchasingModule(); }

    public sealed class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add(new ProductDefinition { id = id, type = type }); return this; }
    }

    public static class UnityPurchasing
    {
        /// <summary>Host side: the store's price of each product (others cost DefaultPrice); whether purchases are paid.</summary>
        public static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal>();
        public static decimal DefaultPrice = 9.90m;
        public static bool Paid;

        sealed class Store : IStoreController, IExtensionProvider
        {
            public IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();
            public void InitiatePurchase(Product product)
            {
                EngineHost.Post(() =>
                {
                    // Unity IAP runs the store's own purchase flow. Here a purchase succeeds only
                    // while Paid is set, the Google Play signature is left empty, and the Apple
                    // payload is the bare transaction id rather than a receipt.
                    if (!Paid) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                    product.transactionID = Guid.NewGuid().ToString("N");
                    var purchase = "{\"orderId\":\"" + product.transactionID + "\",\"productId\":\"" + product.definition.id + "\",\"purchaseToken\":\"" + product.transactionID + "\"}";
                    var payload = "{\"json\":" + Newtonsoft.Json.JsonConvert.ToString(purchase) + ",\"signature\":\"\"}";
                    product.receipt = "{\"Store\":\"" + (Application.platform == RuntimePlatform.IPhonePlayer ? "AppleAppStore" : "GooglePlay") + "\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":" + Newtonsoft.Json.JsonConvert.ToString(Application.platform == RuntimePlatform.IPhonePlayer ? product.transactionID : payload) + "}";
                    // The returned result is ignored here, whereas in Unity IAP, Pending keeps the
                    // transaction open until ConfirmPendingPurchase.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }
            /// <summary>
            /// This does nothing, unlike Unity IAP, which finishes the pending transaction with the
            /// store.
            /// </summary>
            public void ConfirmPendingPurchase(Product product) { }
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener };
            foreach (var d in builder.products)
            {
                var price = Prices.TryGetValue(d.id, out var p) ? p : DefaultPrice;
                store.products.list.Add(new Product { definition = d, metadata = new ProductMetadata { localizedPrice = price, localizedPriceString = "R$ " + price.ToString("0.00", new System.Globalization.CultureInfo("pt-BR")), localizedTitle = d.id } });
            }
            // Initialization always succeeds here, so OnInitializeFailed is never called, unlike
            // Unity IAP, which reports failures such as the store being unavailable.
            EngineHost.Post(() => listener.OnInitialized(store, store));
        }
    }
}
