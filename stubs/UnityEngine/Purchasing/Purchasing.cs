// Stand-in for Unity IAP, a billing stand-in: the store knows the builder's products; purchases are declined unless a test sets PurchasesPay.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Imitates Unity IAP. Initialize turns the builder's definitions into products that all share
    /// one fixed metadata, then posts OnInitializeFailed when no products were added and
    /// OnInitialized otherwise. InitiatePurchase posts either ProcessPurchase or a PaymentDeclined
    /// failure, depending on PurchasesPay.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseProcessingResult { Complete, Pending }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public sealed class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance() => instance;
    }

    public sealed class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        /// <summary>
        /// The type argument is ignored here, unlike Unity IAP, which keeps it on the product
        /// definition.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public sealed class ProductDefinition
    {
        internal ProductDefinition(string id) { this.id = id; storeSpecificId = id; }

        public string id { get; }
        public string storeSpecificId { get; }
    }

    public sealed class ProductMetadata
    {
        internal ProductMetadata(decimal price, string currency, string title) { localizedPrice = price; isoCurrencyCode = currency; localizedTitle = title; }

        public decimal localizedPrice { get; }
        public string isoCurrencyCode { get; }
        public string localizedTitle { get; }
    }

    public sealed class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// Always true in this stub; in Unity IAP it follows what the store reported.
        /// </summary>
        public bool availableToPurchase => true;
    }

    public sealed class ProductCollection
    {
        readonly Product[] all;

        internal ProductCollection(IEnumerable<Product> products) { all = products.ToArray(); }

        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public sealed class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; }
    }

    public static class UnityPurchasing
    {
        // Only a test sets this (no setting, variable or command does): then purchases are paid.
        internal static bool PurchasesPay;

        // Answers on the engine's thread at the next frame, as a store answers later.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.products.Select(d => new Product(d, new ProductMetadata(1.99m, "EUR", "Remove ads"))).ToList();
            Engine.Post(() =>
            {
                if (products.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(new Store(listener, new ProductCollection(products)), new Store.Extensions());
            });
        }

        sealed class Store : IStoreController
        {
            readonly IStoreListener listener;

            public Store(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                Engine.Post(() =>
                {
                    if (PurchasesPay) listener.ProcessPurchase(new PurchaseEventArgs(product));
                    else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                });
            }

            public sealed class Extensions : IExtensionProvider, IAppleExtensions
            {
                public T GetExtension<T>() where T : IStoreExtension => this is T extension ? extension : default;

                public void RestoreTransactions(Action<bool> callback) => Engine.Post(() => callback(false));
            }
        }
    }
}
