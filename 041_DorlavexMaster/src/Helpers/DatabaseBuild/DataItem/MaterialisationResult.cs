/*
 * Records whether materialisation succeeded, the optional table name, and whether filters were
 * included.
 */
using CSharpFunctionalExtensions;

namespace Dorlavex.Master.Helpers.DatabaseBuild.DataItem
{
    public record MaterialisationResult(
        bool WasSuccessful, Maybe<string> TableName, bool IncludedFilters)
    {
        /// <summary>
        /// One shared failure instance, with no table name and filters marked as not included.
        /// </summary>
        public static MaterialisationResult Failure { get; } =
            new(WasSuccessful: false, TableName: Maybe<string>.None, IncludedFilters: false);
    }
}
