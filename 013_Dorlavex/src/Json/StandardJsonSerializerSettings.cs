/*
 * Provides one shared Newtonsoft.Json settings instance that uses camelCase property names, leaves
 * dictionary keys as written and skips reference loops.
 */
namespace Dorlavex.Json
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using System;

    public static class StandardJsonSerializerSettings
    {

        /// <summary>
        /// The static constructor runs once, so every reader of Settings gets the same object, and
        /// any change to it affects all of them.
        /// </summary>
        static StandardJsonSerializerSettings()
        {
            var jsonSerializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new ContractResolverThatDoesNotProcessDictionaryKeys
                {
                    NamingStrategy = new CamelCaseNamingStrategy
                    {
                        ProcessDictionaryKeys = false
                    },
                },
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };

            Settings = jsonSerializerSettings;
        }

        public static JsonSerializerSettings Settings { get; }

        private class ContractResolverThatDoesNotProcessDictionaryKeys : DeltaContractResolver
        {
            protected override JsonDictionaryContract CreateDictionaryContract(Type objectType)
            {
                var contract = base.CreateDictionaryContract(objectType);
                // Keys pass through unchanged: a dictionary key "OrderId" stays "OrderId", while a
                // property OrderId becomes "orderId".
                contract.DictionaryKeyResolver = propertyName => propertyName;
                return contract;
            }
        }
    }
}
