/*
 * Contract for a configured source: its data items, iterations, service credentials, run settings
 * and working directories. It also declares operations that add, remove, replace, reorder and list
 * items.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Client.ParametersProvider;
using Shared;
using Shared.Logging.Logger;

namespace Dorlavex.Sync.Client
{
    public interface IDataSource : IWithParameters
    {
        List<DataItem> DataItems { get; set; }

        List<Iteration> Iterations { get; set; }

        string FilePath { get; set; }

        bool IsRealTimeFeatureEnabled { get; set; }

        string Name { get; set; }

        bool OnlySyncItemsBeingUsed { get; set; }

        string ServicePassword { get; set; }

        string ServiceUrl { get; set; }

        string ServiceUsername { get; set; }

        int ClientLogsRetentionInDays { get; set; }

        string RunMode { get; set; }

        string IterationsRunMode { get; set; }

        /// <summary>
        /// Temporary logs.
        /// Stored in the Temp location - specific to the Windows user.
        /// </summary>
        string LogsDirectory { get; }

        /// <summary>
        /// Settable, unlike the get-only OutputDirectory declared below it.
        /// </summary>
        string OutputDirectoryOverride { get; set; }

        /// <summary>
        /// The location where output files are generated. 
        /// Stored in the Temp location - specific to the Windows user.
        /// e.g. CSV conversion of various sources.
        /// </summary>
        string OutputDirectory { get; }

        bool WasUnableToReadSpreadsheetNumberColumnHandlingFromRegistry { get; }

        SpreadsheetNumberColumnHandling SpreadsheetNumberColumnHandling { get; set; }

        bool WaitForProcessingCompletion { get; set; }

        string CurrentDirectory { get; }

        string ZipsDirectory { get; }

        int RealTimeRecordLimit { get; set; }

        string PreviousDirectory { get; }

        string DiffsDirectory { get; }

        string ExtractDirectory { get; }

        List<DatabaseProperties> AllDatabaseProperties { get; }

        string DefaultLogger { get; }

        void ReplaceItemByID(DataItem inMemoryItem);

        string ToXML();

        void ClearMD5s();

        /// <summary>
        /// Adding an item takes a logger and a parameters provider, as UpdateChildren does.
        /// </summary>
        void AddDataItem(DataItem dataItem,
                         ILogger logger,
                         IParametersProvider parametersProvider);

        void RemoveDataItem(Guid itemToRemoveID);

        void UpdateChildren(ILogger logger, IParametersProvider parametersProvider);

        /// <summary>
        /// Both item listings need the parameters provider to build ItemDto values. The second is
        /// limited to selected items.
        /// </summary>
        IEnumerable<ItemDto> GetAllClientItems(IParametersProvider parametersProvider);

        IEnumerable<ItemDto> GetAllSelectedClientItems(IParametersProvider parametersProvider);

        IEnumerable<TabularDataItem> GetAllTabularDataItems();

        /// <summary>
        /// Takes both the old and the new properties, so the old instance identifies which entry is
        /// replaced.
        /// </summary>
        void ReplaceDatabaseProperties(DatabaseProperties originalDatabaseProperties, DatabaseProperties newDatabaseProperties);

        /// <summary>
        /// Accepts a null ID as well as a Guid.
        /// </summary>
        bool HasExistingItemWithDifferentID(string name, Guid? dataItemID);

        /// <summary>
        /// Items and iterations are each reordered one step at a time and identified by Guid.
        /// </summary>
        void MoveItemEarlierInSequence(Guid dataItemID);

        void MoveItemLaterInSequence(Guid dataItemID);

        void MoveIterationEarlierInSequence(Guid iterationId);

        void MoveIterationLaterInSequence(Guid iterationId);
    }
}
