using System;
using Newtonsoft.Json.Serialization;

namespace Dorlavex
{
    /// <summary>
    /// Writes property names in camelCase but leaves dictionary keys exactly as they are stored.
    /// </summary>
    public class CamelCaseExceptDictionaryKeysResolver : CamelCasePropertyNamesContractResolver
    {
        protected override JsonDictionaryContract CreateDictionaryContract(Type objectType)
        {
            var contract = base.CreateDictionaryContract(objectType);
            contract.DictionaryKeyResolver = propertyName => propertyName;
            return contract;
        }
    }
}
