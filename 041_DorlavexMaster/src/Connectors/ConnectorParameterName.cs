using Vogen;

namespace Dorlavex.Master.Connectors;

/// <summary>
/// The name of a connector parameter. Names are compared without regard to letter case
/// (see ConnectorParameterNameComparer); a name may not be empty.
/// </summary>
[ValueObject(typeof(string), conversions: Conversions.NewtonsoftJson, fromPrimitiveCasting: CastOperator.Implicit)]
public readonly partial struct ConnectorParameterName
{
	static Validation Validate(string value) => string.IsNullOrWhiteSpace(value)
		? Validation.Invalid("Connector parameter name cannot be empty.")
		: Validation.Ok;

}
