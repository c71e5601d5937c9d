using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Shared
{
    /// <summary>
    /// Serialises objects that implement an interface with the interface's properties only, so the
    /// written JSON holds the contract and nothing the implementing class adds.
    /// </summary>
    public class InterfaceContractResolver : DefaultContractResolver
    {
        private readonly Type _interfaceType;

        public InterfaceContractResolver(Type interfaceType)
        {
            _interfaceType = interfaceType;
        }

        public static JsonSerializerSettings NewSerializerSetting(Type interfaceType) =>
            new JsonSerializerSettings { ContractResolver = new InterfaceContractResolver(interfaceType) };

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization) =>
            _interfaceType.IsAssignableFrom(type) && type != _interfaceType
                ? base.CreateProperties(_interfaceType, memberSerialization)
                : base.CreateProperties(type, memberSerialization);
    }
}
