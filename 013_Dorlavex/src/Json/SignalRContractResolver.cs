/*
 * Chooses JSON naming per type for SignalR. Types from the SignalR assembly use the default
 * resolver's names, and all other types get camelCase property names.
 */
namespace Dorlavex.Json
{
    using Microsoft.AspNet.SignalR.Infrastructure;
    using Newtonsoft.Json.Serialization;
    using System;
    using System.Reflection;

    public class SignalRContractResolver : IContractResolver
    {
        private readonly Assembly _assembly;

        private readonly IContractResolver _camelCaseContractResolver;

        private readonly IContractResolver _defaultContractSerializer;

        public SignalRContractResolver()
        {
            this._defaultContractSerializer = new DefaultContractResolver();
            this._camelCaseContractResolver = new CamelCasePropertyNamesContractResolver();
            this._assembly = typeof(Connection).Assembly;
        }

        public JsonContract ResolveContract(Type type)
        {
            // Example: an application type with a property TotalCount serializes as totalCount,
            // while a SignalR type's properties keep their declared names.
            if (!type.Assembly.Equals(this._assembly))
                return this._camelCaseContractResolver.ResolveContract(type);
            return this._defaultContractSerializer.ResolveContract(type);
        }
    }
}
