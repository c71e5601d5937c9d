// Stand-in for Microsoft.Owin.BuilderProperties.AppProperties: a typed view of the app builder's properties.
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Owin.BuilderProperties
{
    public struct AppProperties
    {
        public AppProperties(IDictionary<string, object> dictionary)
        {
            Dictionary = dictionary;
        }

        public IDictionary<string, object> Dictionary { get; }

        public CancellationToken OnAppDisposing =>
            Dictionary != null && Dictionary.TryGetValue("host.OnAppDisposing", out var token) && token is CancellationToken ct ? ct : CancellationToken.None;
    }
}
