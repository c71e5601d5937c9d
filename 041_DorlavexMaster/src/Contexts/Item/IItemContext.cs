/*
 * Declares the item contract: create, clone, update and delete items, look them up by ID or by
 * source name plus item name, and change columns. Sync runs go through calls named Sync_Queue,
 * Sync_Start, Sync_OnPartFilesUploadEnd, Sync_End, Sync_Fail and Sync_Process. Part files can be
 * uploaded, captured, listed, patched and deleted. Data writes exist both for generic object
 * sequences and for DataTables.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Master.Contexts.Item;
using Dorlavex.Master.Helpers.QueryPlan;
using Dorlavex.Master.Models.Project;
using Dorlavex.Master.Models.RealTime;
using Dorlavex.Master.RealTime;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Server.Item;
using Dorlavex.Sync.Server.ItemData;
using Shared.CQS;
using System.Data;
using System.IO;
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Abstractions;
using Dorlavex.Sync.Client;
using Dorlavex.Sync.Processing.Item;
using Dorlavex.Sync.Processing.Settings;
using Shared.Helpers;
using Shared.Sql.Connection;
using Dorlavex.Sync.Processing.Item.ProcessItemCommand;
using Stream = System.IO.Stream;

namespace Dorlavex.Master.Contexts.Item;

public interface IItemContext
{
    /// <summary>
    /// Exposed as a command handler property, so callers dispatch a ProcessSyncClientItemCommand
    /// through it instead of calling a method.
    /// </summary>
    ICommandHandler<ProcessSyncClientItemCommand> ProcessSyncClientItem { get; }
    void Clone(int itemID, string sourceName, string itemName);
    void Create(ItemDto model);
    /// <summary>
    /// Delete is overloaded: one ID with skipPartFileCleanUp defaulting to false, or a
    /// List&lt;int&gt; of IDs with no such flag.
    /// </summary>
    void Delete(int id, bool skipPartFileCleanUp = false);
    /// <summary>
    /// Name-based lookups differ by return type. This one returns a bool,
    /// FindItemIDBySourceNameAndItemName returns a nullable ID, and both Get and TryGet return an
    /// ItemDto.
    /// </summary>
    bool DoesItemForSourceExist(string sourceName, string itemName);
    IEnumerable<ItemDto> GetAllForSourceThatAreUsed(int sourceID);
    void DropColumn(int itemID, string columnName);
    int? FindItemIDBySourceNameAndItemName(string sourceName, string itemName);
    IEnumerable<ItemDto> GetAll();
    IEnumerable<ItemDto> GetAllForSource(int sourceID);
    /// <summary>
    /// The paged overload takes a search string alongside the PageRequest.
    /// </summary>
    PageResponse<ItemDto> GetAllForSource(int sourceID, PageRequest pageRequest, string search);
    DataTable GetAsDataTable(int itemID);
    ItemDto GetBySourceNameAndItemName(string sourceName, string itemName);
    List<ColumnDto> GetColumns(int itemID);
    /// <summary>
    /// Returns one data source per SyncItemKey for a whole Project as a read-only dictionary;
    /// GetDataSource resolves a single key.
    /// </summary>
    IReadOnlyDictionary<SyncItemKey, ISyncItemDataSource> GetAllDataSources(Project project);
    ISyncItemDataSource GetDataSource(SyncItemKey key);
    string GetPlaceholderReplacedTransformColumnExpression(string expression);
	IEnumerable<string> GetSQLColumns(int itemID);
	bool IsRealTimeItem(int itemID);
	void RenameColumn(int itemID, string oldColumnName, string newColumnName);
    ItemDto TryGetBySourceNameAndItemName(string sourceName, string itemName);
    void NotifySnapshotUpdated();
    /// <summary>
    /// With only itemID and initiatedBy given, isUsingPartFiles is true and the strategy is
    /// SyncProcessingStrategy.Default.
    /// </summary>
    void Sync_Start(int itemID, string initiatedBy, bool isUsingPartFiles = true, SyncProcessingStrategy syncProcessingStrategy = SyncProcessingStrategy.Default);
    void Sync_End(int itemID, ItemEndRequest request);
    void Sync_OnPartFilesUploadEnd(int itemID);
    /// <summary>
    /// Sync_Fail takes either a plain message or an ItemFailRequest.
    /// </summary>
    void Sync_Fail(int itemID, string message);
	void Sync_Fail(int itemID, ItemFailRequest request);
	/// <summary>
	/// Sync_Queue takes either one item ID or a sequence of IDs.
	/// </summary>
	void Sync_Queue(int itemID);
    void Sync_Queue(IEnumerable<int> itemIDs);
    /// <summary>
    /// Every field of the returned struct is nullable, so each counter may be unset. The method
    /// name is spelled as shown.
    /// </summary>
    LatestFinishedItemLogCounters GetLastestFinishedLogCountersForItemId(int itemID);
    IEnumerable<ItemDto> GetAllFailedForSourceLogID(int sourceLogID);

    void NotifyDataItemDeleted(string itemTableName);
    /// <summary>
    /// Returns a list of string and bool pairs rather than a dictionary, so the type itself does
    /// not prevent a key from repeating.
    /// </summary>
    List<KeyValuePair<string, bool>> GetDistinctCRMMappingValues(int mappedItemID, string syncTableName, string mappingSyncItemSourceProperty);
    ItemDto GetByID(int newItemID);
    void Sync_Process(int itemID);
    void DeleteParts(int itemID);
    void DeletePart(int itemID, int partIndex);
	/// <summary>
	/// The generic AppendData requires a separateWrappedConnection argument, while the DataTable
	/// overload makes it optional with a default of null. Every append, increment and snapshot
	/// overload takes willDataBeModifiedOutsideApi.
	/// </summary>
	void AppendData<T>(int itemID, IEnumerable<T> objects, bool willDataBeModifiedOutsideApi, WrappedSqlConnection separateWrappedConnection);
    /// <summary>
    /// ClearData also requires the separate connection argument.
    /// </summary>
    void ClearData(int itemID, WrappedSqlConnection separateWrappedConnection);
    void UpdateClientMetadata(int itemID, ClientMetadataDto clientMetadata);
    void IncrementDataByDate<T>(int itemID, IEnumerable<T> objects, string incrementalDataColumnName, bool willDataBeModifiedOutsideApi,
        WrappedSqlConnection separateWrappedConnection = null);
	void IncrementDataByDate(int itemID, DataTable dataTable, string incrementalDataColumnName, bool willDataBeModifiedOutsideApi,
        WrappedSqlConnection separateWrappedConnection = null);
    /// <summary>
    /// IncrementDataByKey takes a list of key column names and a pruneInvalidColumns flag that
    /// defaults to false. IncrementDataByDate takes one column name and has no prune flag.
    /// </summary>
    void IncrementDataByKey<T>(int itemID, IEnumerable<T> objects, List<string> incrementalDataColumns, bool willDataBeModifiedOutsideApi,
        bool pruneInvalidColumns = false, WrappedSqlConnection separateWrappedConnection = null);
	void IncrementDataByKey(int itemID, DataTable dataTable, List<string> incrementalDataColumnNames, bool willDataBeModifiedOutsideApi,
        bool pruneInvalidColumns = false, WrappedSqlConnection separateWrappedConnection = null);
    /// <summary>
    /// SnapshotData takes a period string and a TimeZoneInfo. Neither overload accepts a separate
    /// connection.
    /// </summary>
    void SnapshotData(int id, DataTable dataTable, string snapshotPeriod, TimeZoneInfo timeZone, bool willDataBeModifiedOutsideApi);
    void SnapshotData<T>(int itemID, IEnumerable<T> objects, string snapshotPeriod, TimeZoneInfo timezone, bool willDataBeModifiedOutsideApi);
    /// <summary>
    /// onlyColumnsWithValues and the connection are optional, defaulting to false and null.
    /// </summary>
    DataTable GetEmptyDataTableForExistingData(int itemID, bool onlyColumnsWithValues = false, WrappedSqlConnection separateWrappedConnection = null);
    void AppendData(int itemID, DataTable dataTable, bool willDataBeModifiedOutsideApi, bool pruneInvalidColumns = false, WrappedSqlConnection separateWrappedConnection = null);
	void Delete(List<int> ids);
    long GetItemSizeInBytes(int itemID);
    string CreateZippedCSVFile(List<int> ids, string directory);
    IList<ItemPartMetadata> ListParts(int itemID);
    void Update(ItemDto model);
    void UpdateFilePart(int itemID, int partIndex, string patchFilePath);
    IQueryPlan GetEstimatedQueryPlan(int itemId);
    bool CanUpdateColumnMappings(int itemId, int sourceId);
    RealTimeUpdateResult AddRealTimeRecords(int itemID, ItemData itemData);
    /// <summary>
    /// CaptureFilePart accepts part content either as an in-memory byte array or as a file path.
    /// UploadPart instead takes a Stream, with FileType defaulting to Undefined and the strategy to
    /// Default.
    /// </summary>
    void CaptureFilePart(int itemID, int partIndex, byte[] content);
    void CaptureFilePart(int itemID, int partIndex, string filePath);
    void UploadPart(int itemID, int partIndex, Stream partData, FileType fileType = FileType.Undefined, SyncProcessingStrategy syncProcessingStrategy = SyncProcessingStrategy.Default);
	void NotifyPublishBudgetFinished();
}
