/*
 * Carries the metadata, dimension name and link-field values that GetFirstPropertyHandler uses for
 * its lookup.
 */
using Dorlavex.Database.Metadata;
using Shared.CQS;
using System.Collections.Generic;

namespace Dorlavex.Query.Finance;

public class GetFirstPropertyQuery : IQuery<IDictionary<string, string>>
{
    public DatabaseMetadata DatabaseMetadata { get; set; }

    public string Dimension { get; set; }

    public IEnumerable<string> LinkFields { get; set; }
}
