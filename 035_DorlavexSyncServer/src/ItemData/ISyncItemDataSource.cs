using System.Collections.Generic;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.Sync.Server.ItemData
{
  /// <summary>
  /// Something a sync item's data can be queried from: its table or view, or a lens over one.
  /// </summary>
  public interface ISyncItemDataSource
  {
    Identifier PreferredAlias { get; }

    IEnumerable<Column> IntrinsicColumns { get; }

    string QueryTarget { get; }

    string MaterialisationIdentifierFragment { get; }

    bool QueryTargetIsAPhysicalTable { get; }
  }
}
