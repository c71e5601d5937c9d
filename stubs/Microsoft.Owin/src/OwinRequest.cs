// Stand-in for Microsoft.Owin.IOwinRequest/OwinRequest: the request keys of the OWIN environment.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Owin
{
    public interface IOwinRequest
    {
        IDictionary<string, object> Environment { get; }

        string Method { get; }

        string Scheme { get; }

        bool IsSecure { get; }

        HostString Host { get; }

        PathString PathBase { get; }

        PathString Path { get; }

        QueryString QueryString { get; }

        IReadableStringCollection Query { get; }

        IHeaderDictionary Headers { get; }

        Uri Uri { get; }

        CancellationToken CallCancelled { get; }
    }

    public class OwinRequest : IOwinRequest
    {
        /// <summary>
        /// A null environment is kept here; Microsoft.Owin throws ArgumentNullException.
        /// </summary>
        public OwinRequest(IDictionary<string, object> environment)
        {
            Environment = environment;
        }

        public IDictionary<string, object> Environment { get; }

        public string Method => Get<string>("owin.RequestMethod");

        public string Scheme => Get<string>("owin.RequestScheme");

        public bool IsSecure => string.Equals(Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase);

        public HostString Host => new HostString(Headers["Host"]);

        public PathString PathBase => new PathString(Get<string>("owin.RequestPathBase") ?? string.Empty);

        public PathString Path => new PathString(Get<string>("owin.RequestPath") ?? string.Empty);

        public QueryString QueryString => new QueryString(Get<string>("owin.RequestQueryString") ?? string.Empty);

        public IReadableStringCollection Query => new ReadableStringCollection(QueryString.Parse());

        public IHeaderDictionary Headers =>
            new HeaderDictionary(Get<IDictionary<string, string[]>>("owin.RequestHeaders") ?? new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase));

        public Uri Uri => new Uri(Scheme + Uri.SchemeDelimiter + Host.Value + PathBase.Value + Path.Value + QueryString.ToUriComponent());

        public CancellationToken CallCancelled => Environment.TryGetValue("owin.CallCancelled", out var token) && token is CancellationToken ct ? ct : CancellationToken.None;

        private T Get<T>(string key)
        {
            return Environment.TryGetValue(key, out var value) && value is T typed ? typed : default(T);
        }
    }
}
