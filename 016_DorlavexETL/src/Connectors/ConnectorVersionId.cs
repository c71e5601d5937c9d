/*
 * Wraps a connector version ID as a Vogen integer value object; From accepts only positive values,
 * while the predefined None instance holds 0.
 */
using Vogen;
namespace Dorlavex.ETL.Connectors;

[ValueObject(typeof(int), conversions: Conversions.NewtonsoftJson)]
[Instance("None", 0)]
public readonly partial struct ConnectorVersionId
{
    const string TYPE_NAME = "Connector Version ID";

    private static Validation Validate(int value)
    {
        // Zero fails as well, which keeps 0 free to mean None.
        if (value <= 0)
        {
            return Validation.Invalid($"{TYPE_NAME} must be greater than zero.");
        }

        return Validation.Ok;
    }
}
