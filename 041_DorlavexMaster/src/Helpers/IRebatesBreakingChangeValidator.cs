/*
 * Compares old and new Project versions for a database, and a failed UnitResult carries a string
 * error.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers;

public interface IRebatesBreakingChangeValidator
{
    UnitResult<string> ValidateChange(int databaseId, Project oldVersion, Project newVersion);
}
