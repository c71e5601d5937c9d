/*
 * Checks administration setting values submitted as name/value pairs, and only keys in a fixed
 * list of integer settings are checked. Handle walks the dictionary and stops at the first
 * failure, recording its message and key. Blank values and other keys pass untouched. Listed
 * values must parse as a non-negative int, and two keys also have bounds.
 */
using Dorlavex.MultiLingual.LanguageResources;
using Shared.CQS;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Areas.Administration.Controllers.HomeControllerHelpers.ConfigValidation
{
	public class ConfigValidator : IQueryHandler<ConfigValidationCommand, ConfigValidationResult>
	{
		public static IReadOnlyCollection<string> IntegerSettings = new HashSet<string>
		{
			"PasswordAutomaticExpiry",
			"AllowedFailedLoginAttempts",
			"PasswordMinimumLength",
			"PasswordMinimumNumberOfNumbers",
			"PasswordMinimumNumberOfSpecialCharacters" ,
			"SMTPPort",
			"PasswordMinimumNumberOfUpperCaseLetters"
		};

		public ConfigValidationResult Handle(ConfigValidationCommand query)
		{
			var result = new ConfigValidationResult { Success = true };

			foreach (var key in query.Values.Keys)
			{
				var value = query.Values[key];
				if (!string.IsNullOrWhiteSpace(value) && IntegerSettings.Contains(key))
				{
					if (!IsValidInteger(value))
					{
						result.Success = false;
						result.ErrorMessage = Language.ValueMustBeAnInteger;
						result.ErrorProperty = key;
						break;
					}

					// IsValidInteger has already passed, so int.Parse cannot throw here; 10000
					// passes and 10001 fails.
					if (key == "PasswordAutomaticExpiry" && int.Parse(value) > 10000)
					{
						result.Success = false;
						result.ErrorMessage = Language.ValueMustBeLessThan10000;
						result.ErrorProperty = key;
						break;
					}

					// Values 0 and 1 fail, so at least two attempts must be allowed.
					if (key == "AllowedFailedLoginAttempts" && int.Parse(value) < 2)
					{
						result.Success = false;
						result.ErrorMessage = string.Format(Language.MUST_BE_GREATER_THAN, 1);
						result.ErrorProperty = key;
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Rejects negatives and text outside int range, such as "-1" or "3000000000".
		/// </summary>
		bool IsValidInteger(string value) =>
			int.TryParse(value, out int intVal) && intVal >= 0;
	}
}
