/*
 * Finds the data pool items that depend on named SQL objects, or that they depend on. The
 * BestEffort members return plain collections. GetAlltemsUsingSqlName wraps its items in a Result
 * that can carry a failure.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Abstractions.DTO;

namespace Dorlavex.Sync.Server
{
    /// <summary>
    /// Which sync items a SQL object uses or is used by.
    /// </summary>
    public interface IDataLineageAPI
    {
        IEnumerable<DataPoolItem> GetAllItemsUsedBySqlNamesBestEffort(IEnumerable<string> sqlNames);

        IEnumerable<DataPoolItem> GetAllItemsUsingSqlNamesBestEffort(IEnumerable<string> sqlNames);

        IEnumerable<DataPoolItem> GetAllItemsUsingSqlNameBestEffort(string sqlName);

        Result<IEnumerable<DataPoolItem>> GetAlltemsUsingSqlName(string sqlName);

        ISet<string> GetAllDependentSqlNamesBestEffort(string sqlName);
    }
}
