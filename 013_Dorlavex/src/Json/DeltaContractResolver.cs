namespace Dorlavex.Json
{
    using Microsoft.AspNet.OData;
    using Newtonsoft.Json.Serialization;
    using System;

    /// <summary>
    /// Lets Json.NET read and write OData <see cref="Delta{T}"/> bodies (the PATCH parameters of the
    /// API controllers): a Delta&lt;T&gt; gets the property contract of T, and each property set from
    /// the JSON is recorded on the delta as a changed property.
    /// </summary>
    public class DeltaContractResolver : DefaultContractResolver
    {
        protected override JsonContract CreateContract(Type objectType)
        {
            if (!objectType.IsGenericType || objectType.GetGenericTypeDefinition() != typeof(Delta<>))
                return base.CreateContract(objectType);

            var contract = CreateObjectContract(objectType.GetGenericArguments()[0]);
            contract.DefaultCreator = () => Activator.CreateInstance(objectType);
            foreach (var property in contract.Properties)
                property.ValueProvider = new DeltaValueProvider(property.UnderlyingName);
            return contract;
        }

        private class DeltaValueProvider : IValueProvider
        {
            private readonly string _name;

            public DeltaValueProvider(string name)
            {
                _name = name;
            }

            public object GetValue(object target) => ((Delta)target).TryGetPropertyValue(_name, out var value) ? value : null;

            public void SetValue(object target, object value) => ((Delta)target).TrySetPropertyValue(_name, value);
        }
    }
}
