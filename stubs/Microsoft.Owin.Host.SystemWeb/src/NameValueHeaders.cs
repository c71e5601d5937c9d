// Stand-in part of Microsoft.Owin.Host.SystemWeb: System.Web's request and response headers seen as the OWIN
// header dictionary (string arrays). Response headers are written straight into the HttpResponse.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;

namespace Microsoft.Owin.Host.SystemWeb
{
    internal sealed class NameValueHeaders : IDictionary<string, string[]>
    {
        private readonly NameValueCollection _headers;
        private readonly HttpResponse _response;

        public NameValueHeaders(NameValueCollection headers, HttpResponse response = null)
        {
            _headers = headers;
            _response = response;
        }

        public string[] this[string key]
        {
            get => TryGetValue(key, out var values) ? values : throw new KeyNotFoundException(key);
            set
            {
                Remove(key);
                foreach (var item in value ?? new string[0])
                {
                    Append(key, item);
                }
            }
        }

        private void Append(string key, string value)
        {
            if (_response == null)
            {
                _headers.Add(key, value);
            }
            else if (string.Equals(key, "Location", StringComparison.OrdinalIgnoreCase))
            {
                _response.RedirectLocation = value;
            }
            else if (string.Equals(key, "Content-Type", StringComparison.OrdinalIgnoreCase))
            {
                _response.ContentType = value;
            }
            else
            {
                _response.AppendHeader(key, value);
            }
        }

        public ICollection<string> Keys => _headers.AllKeys;

        public ICollection<string[]> Values => _headers.AllKeys.Select(k => _headers.GetValues(k)).ToList();

        public int Count => _headers.Count;

        public bool IsReadOnly => false;

        public void Add(string key, string[] value) => this[key] = value;

        public void Add(KeyValuePair<string, string[]> item) => this[item.Key] = item.Value;

        public void Clear() => _headers.Clear();

        public bool Contains(KeyValuePair<string, string[]> item) => ContainsKey(item.Key);

        public bool ContainsKey(string key) => _headers.GetValues(key) != null;

        public void CopyTo(KeyValuePair<string, string[]>[] array, int arrayIndex)
        {
            foreach (var item in this)
            {
                array[arrayIndex++] = item;
            }
        }

        public bool Remove(string key)
        {
            var present = ContainsKey(key);
            if (present)
            {
                _headers.Remove(key);
            }
            return present;
        }

        public bool Remove(KeyValuePair<string, string[]> item) => Remove(item.Key);

        public bool TryGetValue(string key, out string[] value)
        {
            value = _headers.GetValues(key);
            return value != null;
        }

        public IEnumerator<KeyValuePair<string, string[]>> GetEnumerator()
        {
            return _headers.AllKeys.Select(k => new KeyValuePair<string, string[]>(k, _headers.GetValues(k))).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
