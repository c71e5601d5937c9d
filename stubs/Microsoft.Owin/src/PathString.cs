// Stand-in for Microsoft.Owin.PathString, HostString and QueryString: the escaped parts of a request address.
using System;
using System.Collections.Generic;

namespace Microsoft.Owin
{
    public struct PathString : IEquatable<PathString>
    {
        public static readonly PathString Empty = new PathString(string.Empty);

        public PathString(string value)
        {
            if (!string.IsNullOrEmpty(value) && value[0] != '/')
            {
                throw new ArgumentException("The path in 'value' must start with '/'.", nameof(value));
            }
            Value = value;
        }

        public string Value { get; }

        public bool HasValue => !string.IsNullOrEmpty(Value);

        public bool StartsWithSegments(PathString other)
        {
            return StartsWithSegments(other, out _);
        }

        public bool StartsWithSegments(PathString other, out PathString remaining)
        {
            var value1 = Value ?? string.Empty;
            var value2 = other.Value ?? string.Empty;
            if (value1.StartsWith(value2, StringComparison.OrdinalIgnoreCase)
                && (value1.Length == value2.Length || value1[value2.Length] == '/'))
            {
                remaining = new PathString(value1.Substring(value2.Length));
                return true;
            }
            remaining = Empty;
            return false;
        }

        public PathString Add(PathString other) => new PathString(Value + other.Value);

        public bool Equals(PathString other) => string.Equals(Value, other.Value, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => obj is PathString other && Equals(other);

        public override int GetHashCode() => Value == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(Value);

        /// <summary>
        /// This stub returns Value unescaped; Microsoft.Owin's PathString.ToString returns the
        /// escaped form from ToUriComponent, so a path with a space differs between the two.
        /// </summary>
        public override string ToString() => Value ?? string.Empty;

        public static bool operator ==(PathString left, PathString right) => left.Equals(right);

        public static bool operator !=(PathString left, PathString right) => !left.Equals(right);

        public static PathString operator +(PathString left, PathString right) => left.Add(right);
    }

    public struct HostString
    {
        public HostString(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public override string ToString() => Value ?? string.Empty;
    }

    public struct QueryString
    {
        public QueryString(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public bool HasValue => !string.IsNullOrEmpty(Value);

        public string ToUriComponent() => HasValue ? "?" + Value : string.Empty;

        public override string ToString() => ToUriComponent();

        internal IDictionary<string, string[]> Parse()
        {
            var values = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            // This stub splits pairs on '&' only; Microsoft.Owin's query parsing also treats ';'
            // as a separator, so "a=1;b=2" gives one key here and two there.
            foreach (var pair in (Value ?? string.Empty).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var separator = pair.IndexOf('=');
                var name = Uri.UnescapeDataString((separator < 0 ? pair : pair.Substring(0, separator)).Replace('+', ' '));
                var item = separator < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(separator + 1).Replace('+', ' '));
                if (!values.TryGetValue(name, out var list))
                {
                    values[name] = list = new List<string>();
                }
                list.Add(item);
            }
            var result = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            foreach (var entry in values)
            {
                result[entry.Key] = entry.Value.ToArray();
            }
            return result;
        }
    }
}
