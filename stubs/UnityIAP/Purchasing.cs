// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing stand-in with no store; the products the game configures are priced from its store
// console list (US dollars), and every purchase answers unpaid (OnPurchaseFailed) unless a test approved it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { PaymentDeclined }

    public enum InitializationFailureReason { NoProductsAvailable }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IPurchasingModule
    {
    }

    public abstract class AbstractPurchasingModule : IPurchasingModule
    {
    }

    public class StandardPurchasingModule : AbstractPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        List<KeyValuePair<string, string>> ids = new List<KeyValuePair<string, string>>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
                ids.Add(new KeyValuePair<string, string>(store, id));
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => ids.GetEnumerator();
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; } = "";
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; } = "";
        public string isoCurrencyCode { get; internal set; } = "";
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; } = true;
        public string transactionID { get; internal set; }
        public bool hasReceipt => receipt != null;
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class ConfigurationBuilder
    {
        internal List<Product> products = new List<Product>();
        // The store console's price list (US dollars, by store product id); a product not listed has no price.
        static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal> { ["com_rentabex_spotit_gem_1"] = 0.99m, ["com_rentabex_spotit_gem_2"] = 4.99m };

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // The first store id listed is used whatever store is running, or the product id if
            // none is listed; Unity picks the id for the current store.
            string storeId = storeIDs.Select(p => p.Value).FirstOrDefault() ?? id;
            products.Add(new Product
            {
                definition = new ProductDefinition { id = id, storeSpecificId = storeId, type = type },
                metadata = Prices.TryGetValue(storeId, out var price)
                    ? new ProductMetadata { localizedTitle = id, localizedPrice = price, isoCurrencyCode = "USD", localizedPriceString = price.ToString("$0.00", System.Globalization.CultureInfo.InvariantCulture) }
                    : new ProductMetadata { localizedTitle = id }
            });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        static int approved;

        // Test hook: the next purchase is paid (ProcessPurchase with a receipt) instead of declined.
        public static void ApproveNextPurchaseForTest() => approved++;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder.products.ToArray());
            StubLoop.Later(() =>
            {
                if (store.products.all.Length == 0)
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else
                    listener.OnInitialized(store, store);
            });
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            IStoreListener listener;
            public ProductCollection products { get; }

            public Store(IStoreListener listener, Product[] all)
            {
                this.listener = listener;
                products = new ProductCollection { all = all };
            }

            public void InitiatePurchase(Product product)
            {
                // Payment is settled at call time, so each approval from the test hook pays
                // exactly one of the following InitiatePurchase calls, in call order, even though
                // the answer arrives later.
                bool paid = approved > 0;
                if (paid) approved--;
                StubLoop.Later(() =>
                {
                    if (!paid)
                    {
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                        return;
                    }
                    product.transactionID = Guid.NewGuid().ToString("N");
                    // Unity's receipt shape: the store's purchase data as "json" inside "Payload", with its signature (here a digest of the data: no store key signs it).
                    string data = JSON.JsonEncode(new Hashtable { ["orderId"] = product.transactionID, ["productId"] = product.definition.storeSpecificId, ["purchaseToken"] = product.transactionID });
                    string signature = Convert.ToBase64String(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(data)));
                    product.receipt = JSON.JsonEncode(new Hashtable { ["Store"] = GooglePlay.Name, ["TransactionID"] = product.transactionID, ["Payload"] = JSON.JsonEncode(new Hashtable { ["json"] = data, ["signature"] = signature }) });
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                });
            }

            public T GetExtension<T>() where T : IStoreExtension => this is T ext ? ext : default;

            // Nothing was ever paid here, so there is nothing to restore.
            public void RestoreTransactions(Action<bool> callback) => StubLoop.Later(() => callback(true));
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class CrossPlatformValidator
    {
    }

    public class IAPSecurityException : Exception
    {
    }
}
