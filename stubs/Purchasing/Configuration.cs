// Stand-in for Unity IAP's configuration: the standard module, store names, store ids and the configuration builder.
using System;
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

    /// <summary>Store-specific ids of a product: (id, store) pairs.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly List<KeyValuePair<string, string>> _ids = new List<KeyValuePair<string, string>>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
                _ids.Add(new KeyValuePair<string, string>(id, store));
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return _ids.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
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
            return new ConfigurationBuilder();
        }

        public T Configure<T>() where T : IStoreConfiguration
        {
            if (_configuration is T)
                return (T)(object)_configuration;
            throw new ArgumentException("No store configuration of type " + typeof(T).Name);
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new ProductDefinition(id, id, type));
            return this;
        }

        private class StoreConfiguration : IGooglePlayConfiguration, IMicrosoftConfiguration
        {
            public string PublicKey { get; private set; }

            public bool useMockBillingSystem { get; set; }

            public void SetPublicKey(string key)
            {
                PublicKey = key;
            }
        }
    }
}
