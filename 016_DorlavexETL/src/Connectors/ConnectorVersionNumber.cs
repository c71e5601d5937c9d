/*
 * Holds a connector version number as a Vogen integer that must be positive, with None standing
 * for 0 and an addition operator for stepping versions.
 */
using Vogen;
namespace Dorlavex.ETL.Connectors;

[ValueObject(typeof(int), conversions: Conversions.NewtonsoftJson)]
[Instance("None", 0)]
public readonly partial struct ConnectorVersionNumber
{
    const string TYPE_NAME = "Version Number";

    private static Validation Validate(int value)
    {
        if (value <= 0)
        {
            return Validation.Invalid($"{TYPE_NAME} must be greater than zero.");
        }
        return Validation.Ok;
    }
    /// <summary>
    /// The sum goes back through From and is validated, so version 3 plus 1 gives 4, while 3 plus
    /// -5 fails.
    /// </summary>
    public static ConnectorVersionNumber operator +(ConnectorVersionNumber number, int operand) => From(number.Value + operand);
}
