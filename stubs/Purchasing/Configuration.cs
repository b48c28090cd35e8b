// Stand-in for Unity IAP's configuration: the standard module, store names, store ids and the configuration builder.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule TheModule = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return TheModule;
        }
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class WinRT
    {
        public const string Name = "WinRT";
    }

    /// <summary>Store-specific ids of a product: takes the (id, store) pairs and keeps none.</summary>
    public class IDs : IEnumerable
    {
        public void Add(string id, params string[] stores)
        {
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            yield break;
        }
    }

    public class ConfigurationBuilder
    {
        private readonly StoreConfiguration _configuration = new StoreConfiguration();

        private ConfigurationBuilder()
        {
            products = new List<ProductDefinition>();
        }

        /// <summary>The products added so far, in order.</summary>
        public List<ProductDefinition> products { get; private set; }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // The modules are ignored here; Unity IAP's builder takes its stores and
            // configurations from them.
            return new ConfigurationBuilder();
        }

        public T Configure<T>() where T : IStoreConfiguration
        {
            return (T)(object)_configuration;
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // Only the id is kept here; Unity IAP's product definition also records the type and
            // the store-specific ids.
            products.Add(new ProductDefinition(id));
            return this;
        }

        private class StoreConfiguration : IGooglePlayConfiguration, IMicrosoftConfiguration
        {
            public bool useMockBillingSystem { get; set; }

            public void SetPublicKey(string key)
            {
            }
        }
    }
}
