using Vogen;

namespace Dorlavex.ETL.DatabaseDesigns;

// Validation differs to that used by data accessors so the same validation is used during any .NET programmatic
// calls
[ValueObject(typeof(string), conversions: Conversions.NewtonsoftJson)]
public readonly partial struct PropertyName
{
	static Validation Validate(string? value)
	{
		if (value is null)
		{
			return Validation.Invalid("Property Name cannot be null.");
		}

		if (value.Length == 0)
		{
			return Validation.Invalid("Property Name cannot be empty.");
		}

		// Property names allow 100 characters after trimming, twice the limit of dimension and
		// measure names.
		if (value.Length > 100)
		{
			return Validation.Invalid($"Property Name {value} cannot be longer than 100 characters.");
		}

		// Only '|' is forbidden; other symbols such as @ or ! are accepted in property names.
		if (value.Contains("|"))
		{
			return Validation.Invalid($"Property Name {value} cannot contain the character '|'.");
		}

		return Validation.Ok;
	}

	static string? NormalizeInput(string? input) => input?.Trim();

}
