/*
 * Validates a database model; validateNameUnique defaults to false.
 */
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts.Validators;

public interface IDatabaseValidator
{
    void ValidateDatabaseModel(Models.Database model, bool validateNameUnique = false);
}
