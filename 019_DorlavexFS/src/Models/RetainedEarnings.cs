/*
 * Models retained earnings for a database as one dimension plus a set of account code mappings. A
 * mapping without an entity is the default mapping, and the helper properties split default and
 * entity-specific mappings. EnsureDefaultMapping adds a default mapping when none is present.
 */
using Dorlavex.FS.Validation;
using Shared.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FS.Models
{
    public class RetainedEarningsMapping : IIdentifiableInValidationResult
    {
        public int ID { get; set; }
        public string Entity { get; set; }
        public string AccountCode { get; set; }

        public string GetIdentifier()
        {
            return ID.ToString();
        }

        /// <summary>
        /// Builds a new instance on each read, with Entity left null, so IsDefaultMapping is true
        /// and callers never share one object.
        /// </summary>
        public static RetainedEarningsMapping DefaultMapping => new RetainedEarningsMapping
        {
            AccountCode = "Retained Earnings",
        };

        /// <summary>
        /// A null, empty or whitespace-only Entity marks the default mapping.
        /// </summary>
        public bool IsDefaultMapping => string.IsNullOrWhiteSpace(Entity);
    }

    public class RetainedEarnings : IRetainedEarnings, IIdentifiableInValidationResult
    {
        public int ID { get; set; }
        public int DatabaseId { get; set; }
        public IEnumerable<RetainedEarningsMapping> Mappings { get; set; } = Enumerable.Empty<RetainedEarningsMapping>();
        public string Dimension { get; set; }

        public string GetIdentifier()
        {
            // Validation results identify retained earnings by DatabaseId, not by ID.
            return DatabaseId.ToString();
        }

        /// <summary>
        /// Each mapping goes to SelectWhere as a flag, true only when it is not the default
        /// mapping, paired with its account code.
        /// </summary>
        public IList<string> MappedAccountCodes => Mappings
            .SelectWhere(m => (!m.IsDefaultMapping, m.AccountCode))
            .ToList();

        /// <summary>
        /// Unlike MappedAccountCodes, every mapping is included, the default one too.
        /// </summary>
        public IList<string> AccountCodes => Mappings
            .Select(mapping => mapping.AccountCode)
            .ToList();

        public IList<string> MappedEntities => Mappings
            .SelectWhere(m => (!m.IsDefaultMapping, m.Entity))
            .ToList();

        /// <summary>
        /// Returns the first default mapping, or null when there is none.
        /// </summary>
        public RetainedEarningsMapping DefaultMapping()
        {
            return Mappings.FirstOrDefault(rem => rem.IsDefaultMapping);
        }

        /// <summary>
        /// Groups mappings by account code, keeping their original order in each list; empty
        /// Mappings gives an empty dictionary, and a null AccountCode makes the dictionary throw
        /// ArgumentNullException.
        /// </summary>
        public IDictionary<string, IList<RetainedEarningsMapping>> AccountCodeToMappings()
        {
            return Mappings
                .Aggregate(new Dictionary<string, IList<RetainedEarningsMapping>>(), (acc, rem) =>
                {
                    if (!acc.ContainsKey(rem.AccountCode))
                    {
                        acc.Add(rem.AccountCode, new List<RetainedEarningsMapping> { rem });
                    }
                    else
                    {
                        acc[rem.AccountCode].Add(rem);
                    }
                    return acc;
                });
        }

        /// <summary>
        /// All is true on an empty sequence, so a value with no mappings also gets the default one.
        /// The argument itself is changed and returned.
        /// </summary>
        public static IRetainedEarnings EnsureDefaultMapping(IRetainedEarnings retainedEarnings)
        {
            if (retainedEarnings.Mappings.All(m => !m.IsDefaultMapping))
            {
                retainedEarnings.Mappings = retainedEarnings.Mappings.Concat(new[] { RetainedEarningsMapping.DefaultMapping });
            }
            return retainedEarnings;
        }
    }
}
