/*
 * Validates an edit database request and returns a Result that reports success or failure.
 */
using CSharpFunctionalExtensions;

namespace Dorlavex.Master.Databases.Edit
{
    public interface IPreExecutionValidator
    {
        Result Validate(EditDatabaseRequest request);
    }
}
