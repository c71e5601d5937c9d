using Vogen;

namespace Dorlavex.ETL.DatabaseDesigns;

// Validation differs to that used by data accessors so the same validation is used during any .NET programmatic
// calls
[ValueObject(typeof(string), conversions: Conversions.NewtonsoftJson)]
public partial struct DimensionName
{
	/// <summary>
	/// Runs after NormalizeInput, so a name of only spaces trims to empty and fails the empty
	/// check.
	/// </summary>
	static Validation Validate(string? value)
	{
		if (value is null)
		{
			return Validation.Invalid("Dimension Name cannot be null.");
		}

		if (value.Length == 0)
		{
			return Validation.Invalid("Dimension Name cannot be empty.");
		}

		// Length is counted after trimming, so surrounding spaces do not count towards the 50
		// characters.
		if (value.Length > 50)
		{
			return Validation.Invalid($"Dimension Name {value} cannot be longer than 50 characters.");
		}

		if (value.Contains("|"))
		{
			return Validation.Invalid($"Dimension Name {value} cannot contain the character '|'.");
		}

		return Validation.Ok;
	}

	static string? NormalizeInput(string? input) => input?.Trim();
}
