/*
 * Holds a connector parameter: a name, a string value, a type, and a read-only ID that is None
 * until the parameter is stored. The JSON constructor and Clone both leave the ID as None, so a
 * deserialised or cloned parameter counts as new.
 */
using Newtonsoft.Json;
using Shared;
using System;

namespace Dorlavex.Master.Connectors
{
	public class ConnectorParameter
	{
		public ConnectorParameter(ConnectorParameterId id, ConnectorParameterName name, string value, ConnectorParameterType type)
		{
			ID = id;
			Name = name;
			Value = value;
			Type = type;
		}

		/// <summary>
		/// A parameter built from a name alone starts with an empty value and type Text.
		/// </summary>
		public ConnectorParameter(ConnectorParameterName name)
			: this(ConnectorParameterId.None, name, String.Empty, ConnectorParameterType.Text)
		{
		}

		[JsonConstructor]
		public ConnectorParameter(ConnectorParameterName name, string value, ConnectorParameterType type)
			: this(ConnectorParameterId.None, name, value, type)
		{
		}

		public ConnectorParameter Clone() => new ConnectorParameter(Name, Value, Type);

		public ConnectorParameterId ID { get; }

		public ConnectorParameterName Name { get; set; }

		public string Value { get; set; }

		[JsonConverter(typeof(DescriptionEnumConverter))]
		public ConnectorParameterType Type { get; set; }
	}
}
