// Stand-in for Microsoft.Owin.IOwinResponse/OwinResponse: the response keys of the OWIN environment.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace Microsoft.Owin
{
    public interface IOwinResponse
    {
        IDictionary<string, object> Environment { get; }

        int StatusCode { get; set; }

        IHeaderDictionary Headers { get; }

        Stream Body { get; set; }

        string ContentType { get; set; }

        void Redirect(string location);

        Task WriteAsync(string text);
    }

    public class OwinResponse : IOwinResponse
    {
        /// <summary>
        /// A null environment is kept here; Microsoft.Owin throws ArgumentNullException.
        /// </summary>
        public OwinResponse(IDictionary<string, object> environment)
        {
            Environment = environment;
        }

        public IDictionary<string, object> Environment { get; }

        public int StatusCode
        {
            get => Environment.TryGetValue("owin.ResponseStatusCode", out var code) && code is int status ? status : 200;
            set => Environment["owin.ResponseStatusCode"] = value;
        }

        public IHeaderDictionary Headers
        {
            get
            {
                if (!(Environment.TryGetValue("owin.ResponseHeaders", out var headers) && headers is IDictionary<string, string[]> store))
                {
                    store = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
                    Environment["owin.ResponseHeaders"] = store;
                }
                return new HeaderDictionary(store);
            }
        }

        public Stream Body
        {
            get => Environment.TryGetValue("owin.ResponseBody", out var body) ? body as Stream : null;
            set => Environment["owin.ResponseBody"] = value;
        }

        public string ContentType
        {
            get => Headers["Content-Type"];
            set => Headers["Content-Type"] = value;
        }

        public void Redirect(string location)
        {
            StatusCode = 302;
            Headers["Location"] = location;
        }

        public Task WriteAsync(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            return Body.WriteAsync(bytes, 0, bytes.Length);
        }
    }
}
