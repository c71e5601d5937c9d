using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Abstractions.DTO;

namespace Dorlavex.Sync.Server;

/// <summary>
/// Every sync item with its source, looked up by item ID or by table or view name.
/// </summary>
public interface IDataPool
{
    Maybe<DataPoolItem> LookUp(int itemID);

    Maybe<DataPoolItem> LookUp(string objectName);

    IEnumerable<DataPoolItem> AllItems { get; }
}
