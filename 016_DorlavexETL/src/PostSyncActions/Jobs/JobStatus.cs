/*
 * Wraps a job status string in a Vogen value object that is serialisable through Newtonsoft.Json,
 * with five named instances, and rejects any value outside those five.
 */
using System;
using System.Linq;
using Vogen;

namespace Dorlavex.ETL.PostSyncActions.Jobs;

[ValueObject(typeof(string), conversions: Conversions.NewtonsoftJson)]
[Instance("Queued", "Queued")]
[Instance("InProgress", "In Progress")]
[Instance("Canceled", "Canceled")]
[Instance("Failed", "Failed")]
[Instance("Complete", "Complete")]
public partial struct JobStatus
{
	private const string TYPE_NAME = "Job Status";

	static Validation Validate(string? value)
	{
		if (value is null)
		{
			return Validation.Invalid($"{TYPE_NAME} cannot be null.");
		}

		// Matching ignores case, so "in progress" passes, but "InProgress" fails because entries
		// are the spaced instance values, not the instance names.
		if (!ALLOWED_VALUES.Contains(value, StringComparer.InvariantCultureIgnoreCase))
		{
			return Validation.Invalid($"{TYPE_NAME} must be one of the pre-defined values.");
		}

		return Validation.Ok;
	}

	private static readonly string[] ALLOWED_VALUES = { "Queued", "In Progress", "Canceled", "Failed", "Complete" };
}
