// Stand-in for OpenFeature.Model's EvaluationContext and its builder: the attributes a flag is evaluated against.
using System;
using System.Collections.Generic;

namespace OpenFeature.Model
{
    public sealed class EvaluationContext
    {
        private readonly IReadOnlyDictionary<string, object> _values;

        internal EvaluationContext(string targetingKey, IReadOnlyDictionary<string, object> values)
        {
            TargetingKey = targetingKey;
            _values = values;
        }

        public static EvaluationContext Empty { get; } = new EvaluationContext(null, new Dictionary<string, object>());

        public string TargetingKey { get; }

        public int Count => _values.Count;

        public IReadOnlyDictionary<string, object> AsDictionary() => _values;

        /// <summary>
        /// A missing key gives null here; the library's GetValue throws for a key the context
        /// lacks.
        /// </summary>
        public object GetValue(string key) => _values.TryGetValue(key, out var value) ? value : null;

        public static EvaluationContextBuilder Builder() => new EvaluationContextBuilder();

        internal EvaluationContext Merge(EvaluationContext other)
        {
            var values = new Dictionary<string, object>(StringComparer.Ordinal);
            foreach (var pair in _values)
            {
                values[pair.Key] = pair.Value;
            }
            foreach (var pair in other._values)
            {
                values[pair.Key] = pair.Value;
            }
            return new EvaluationContext(other.TargetingKey ?? TargetingKey, values);
        }
    }

    public sealed class EvaluationContextBuilder
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.Ordinal);
        private string _targetingKey;

        public EvaluationContextBuilder SetTargetingKey(string targetingKey)
        {
            _targetingKey = targetingKey;
            return this;
        }

        public EvaluationContextBuilder Set(string key, string value)
        {
            _values[key] = value;
            return this;
        }

        public EvaluationContext Build() => new EvaluationContext(_targetingKey, new Dictionary<string, object>(_values));
    }

    public sealed class Metadata
    {
        public Metadata(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public sealed class ResolutionDetails<T>
    {
        public ResolutionDetails(string flagKey, T value, string reason = null)
        {
            FlagKey = flagKey;
            Value = value;
            Reason = reason;
        }

        public string FlagKey { get; }

        public T Value { get; }

        public string Reason { get; }
    }
}
