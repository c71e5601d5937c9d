/*
 * Holds a named, typed value. Value stays settable inside the assembly so secrets can be refilled,
 * and WithoutSecrets returns a copy whose value is an empty string when the type is Secret.
 */
using Vogen;

namespace Dorlavex.ETL.Connectors.Configuration
{
    /// <summary>
    /// A parameter for a source connector.
    /// </summary>
    public class Parameter
    {

        public string Name { get; private set; }
        public ParameterType Type { get; private set; }
        public string Value { get; internal set; }

        public Parameter(string name, ParameterType type, string value)
        {
            Name = name;
            Type = type;
            Value = value;
        }   

        public Parameter WithoutSecrets()
        {
            return new Parameter(Name, Type, Type == ParameterType.Secret ? string.Empty : Value);
        }
    }
}
