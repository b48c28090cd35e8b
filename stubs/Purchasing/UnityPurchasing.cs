// Stand-in for Unity IAP's entry point: initialisation succeeds at once and every purchase is declined unless a test pays for it.
using System;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        private static bool _payNextPurchase;

        /// <summary>Calls listener.OnInitialized with a store holding the configured products in order.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new Product[builder.products.Count];
            for (int i = 0; i < products.Length; i++)
                products[i] = new Product(builder.products[i]);

            listener.OnInitialized(new StoreController(listener, new ProductCollection(products)), new ExtensionProvider());
        }

        /// <summary>For tests only: the next InitiatePurchase pays (ProcessPurchase) instead of failing.</summary>
        public static void PayNextPurchaseForTest()
        {
            _payNextPurchase = true;
        }

        private class StoreController : IStoreController
        {
            private readonly IStoreListener _listener;

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                _listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                if (!_payNextPurchase)
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }

                _payNextPurchase = false;
                product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + Guid.NewGuid().ToString("N") + "\"}";
                _listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
        }

        private class ExtensionProvider : IExtensionProvider, IAppleExtensions
        {
            public T GetExtension<T>() where T : IStoreExtension
            {
                return (T)(object)this;
            }

            /// <summary>Purchases are never deferred here, so the listener is only kept.</summary>
            public void RegisterPurchaseDeferredListener(Action<Product> callback)
            {
            }
        }
    }
}
