// Stand-in for Microsoft.Owin's IReadableStringCollection and IHeaderDictionary over the OWIN string-array dictionaries.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Owin
{
    public interface IReadableStringCollection : IEnumerable<KeyValuePair<string, string[]>>
    {
        string this[string key] { get; }

        string Get(string key);

        IList<string> GetValues(string key);
    }

    public interface IHeaderDictionary : IReadableStringCollection, IDictionary<string, string[]>
    {
        new string this[string key] { get; set; }

        void Append(string key, string value);
    }

    public class ReadableStringCollection : IReadableStringCollection
    {
        public ReadableStringCollection(IDictionary<string, string[]> store)
        {
            Store = store;
        }

        protected IDictionary<string, string[]> Store { get; }

        public string this[string key] => Get(key);

        public string Get(string key)
        {
            return Store.TryGetValue(key, out var values) && values != null && values.Length > 0 ? string.Join(",", values) : null;
        }

        public IList<string> GetValues(string key)
        {
            return Store.TryGetValue(key, out var values) ? values : null;
        }

        public IEnumerator<KeyValuePair<string, string[]>> GetEnumerator() => Store.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class HeaderDictionary : ReadableStringCollection, IHeaderDictionary
    {
        public HeaderDictionary(IDictionary<string, string[]> store)
            : base(store)
        {
        }

        public new string this[string key]
        {
            get => Get(key);
            set
            {
                if (value == null)
                {
                    Store.Remove(key);
                }
                else
                {
                    Store[key] = new[] { value };
                }
            }
        }

        string[] IDictionary<string, string[]>.this[string key]
        {
            get => Store[key];
            set => Store[key] = value;
        }

        public void Append(string key, string value)
        {
            // This stub adds value as a further array element; Microsoft.Owin's Append joins it
            // onto the existing value with a comma in a single element and skips a blank value.
            Store[key] = Store.TryGetValue(key, out var values) && values != null ? AppendTo(values, value) : new[] { value };
        }

        private static string[] AppendTo(string[] values, string value)
        {
            var result = new string[values.Length + 1];
            Array.Copy(values, result, values.Length);
            result[values.Length] = value;
            return result;
        }

        public ICollection<string> Keys => Store.Keys;

        public ICollection<string[]> Values => Store.Values;

        public int Count => Store.Count;

        public bool IsReadOnly => Store.IsReadOnly;

        public void Add(string key, string[] value) => Store.Add(key, value);

        public void Add(KeyValuePair<string, string[]> item) => Store.Add(item);

        public void Clear() => Store.Clear();

        public bool Contains(KeyValuePair<string, string[]> item) => Store.Contains(item);

        public bool ContainsKey(string key) => Store.ContainsKey(key);

        public void CopyTo(KeyValuePair<string, string[]>[] array, int arrayIndex) => Store.CopyTo(array, arrayIndex);

        public bool Remove(string key) => Store.Remove(key);

        public bool Remove(KeyValuePair<string, string[]> item) => Store.Remove(item);

        public bool TryGetValue(string key, out string[] value) => Store.TryGetValue(key, out value);
    }
}
