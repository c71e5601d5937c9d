using System.Collections.Generic;
using Dorlavex.FS.Validation;

namespace Dorlavex.FS.Models
{
    /// <summary>
    /// The retained earnings set-up of a database: its dimension and account code mappings.
    /// </summary>
    public interface IRetainedEarnings : IIdentifiableInValidationResult
    {
        int DatabaseId { get; }

        string Dimension { get; }

        IEnumerable<RetainedEarningsMapping> Mappings { get; set; }

        IList<string> MappedAccountCodes { get; }

        IList<string> MappedEntities { get; }

        IList<string> AccountCodes { get; }

        RetainedEarningsMapping DefaultMapping();

        IDictionary<string, IList<RetainedEarningsMapping>> AccountCodeToMappings();
    }
}
