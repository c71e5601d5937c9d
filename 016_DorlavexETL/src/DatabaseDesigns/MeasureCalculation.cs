using System.Text.RegularExpressions;
using Vogen;

namespace Dorlavex.ETL.DatabaseDesigns;

// Validation differs to that used by data accessors so the same validation is used during any .NET programmatic
// calls
[ValueObject(typeof(string), conversions: Conversions.NewtonsoftJson)]
public readonly partial struct MeasureCalculation
{
	static Validation Validate(string? value)
	{
		if (value is null)
		{
			return Validation.Invalid("Measure Calculation cannot be null.");
		}

		if (value.Length == 0)
		{
			return Validation.Invalid("Measure Calculation cannot be empty.");
		}

		if (value.Length > 500)
		{
			return Validation.Invalid($"Measure Calculation {value} cannot be longer than 500 characters.");
		}

		// Any one of backslash, @, !, ? or ~ fails validation; unlike names, '|' is allowed in a
		// calculation.
		if (Regex.IsMatch(value))
		{
			return Validation.Invalid($"Measure Calculation {value} Name must not match {Regex}");
		}

		return Validation.Ok;
	}

	static string? NormalizeInput(string? input) => input?.Trim();

	/// <summary>
	/// Pattern is a character class, so a single forbidden character anywhere matches, e.g.
	/// "Sales!" fails.
	/// </summary>
	static Regex Regex { get; } = new(@"[\\@!?~]");

}
