using System.Text.RegularExpressions;
using Vogen;

namespace Dorlavex.ETL.DatabaseDesigns;

// Validation differs to that used by data accessors so the same validation is used during any .NET programmatic
// calls
[ValueObject(typeof(string), conversions: Conversions.NewtonsoftJson)]
public readonly partial struct MeasureName
{
	static Validation Validate(string? value)
	{
		if (value is null)
		{
			return Validation.Invalid("Measure Name cannot be null.");
		}

		if (value.Length == 0)
		{
			return Validation.Invalid("Measure Name cannot be empty.");
		}

		if (value.Length > 50)
		{
			return Validation.Invalid($"Measure Name {value} cannot be longer than 50 characters.");
		}

		// Same as the calculation check plus '|', so "Net|Sales" fails here but would pass as a
		// calculation.
		if (Regex.IsMatch(value))
		{
			return Validation.Invalid($"Measure Name {value} Name must not match {Regex}");
		}

		return Validation.Ok;
	}

	static string? NormalizeInput(string? input) => input?.Trim();

	/// <summary>
	/// The escaped pipe adds '|' to the forbidden set of backslash, @, !, ? and ~.
	/// </summary>
	static Regex Regex { get; } = new(@"[\\\|@!?~]");

}
