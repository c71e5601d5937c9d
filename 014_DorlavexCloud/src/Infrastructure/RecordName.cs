/*
 * Lower-cases and trims a record name, then appends a dot unless the name already ends with one.
 */
using CSharpFunctionalExtensions;

namespace Dorlavex.Cloud.Infrastructure;

public class RecordName : SimpleValueObject<string>
{
    public static RecordName Create(string recordName)
    {
        // Example: " Api.Host " gives "api.host.".
        recordName = recordName.ToLowerInvariant().Trim();
        if (!recordName.EndsWith("."))
            recordName += ".";

        return new(recordName);
    }

    RecordName(string value) : base(value)
    {
    }
}
