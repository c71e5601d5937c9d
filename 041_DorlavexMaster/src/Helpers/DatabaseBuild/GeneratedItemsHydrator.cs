/*
 * Before a build, refreshes items whose data is generated by the application, grouping them by
 * source and reporting progress and failures through the sync API. For each item it reads the
 * stored metadata and skips items whose last sync is no older than the data version. It then reads
 * the SQL column layout of the item's table and fetches the generated records. If the two column
 * sets do not match, it throws. Otherwise it stages the records in a temp table and loads them
 * from there. Failures are collected per source, and one exception is raised after every source
 * has been tried.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using NLog;
using Dorlavex.Constants.ETL;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Sync.CrossRuntime.ColumnContract;
using Dorlavex.Sync.CrossRuntime.ColumnContract.Mapping;
using Dorlavex.Sync.DataLoad;
using Dorlavex.Sync.DataLoad.InboundData;
using Dorlavex.Sync.DataLoad.SessionColumns;
using Dorlavex.Sync.Entities;
using Shared.Extensions;
using Shared.Sql;
using Shared.Sql.Connection;
using ISyncAPI = Dorlavex.SharedModels.CustomActions.ISyncAPI;
using DataCompressionType = Dorlavex.Constants.ETL.DataCompressionType;
using Dorlavex.Master.Abstractions.AppGeneratedItems;

namespace Dorlavex.Master.Helpers.DatabaseBuild;

class GeneratedItemsHydrator : IGeneratedItemsHydrator
{
	private static readonly ILogger __logger = LogManager.GetCurrentClassLogger();
	private readonly ISyncAPI _syncApi;
	private readonly IDataLoadService _dataLoadService;
	private readonly IAppGeneratedDataProvider _dataProvider;
	private readonly IIsolatedReadCommittedSyncSqlConnectionFactory _connectionFactory;
	private readonly ISyncEntities _syncEntities;
	private readonly DataCompressionType _dataCompressionType;
	private readonly ISyncDataTypedColumnsProvider _syncDataTypedColumnsProvider;
	private readonly DataLoadSessionFactory _dataLoadSessionFactory;

	public GeneratedItemsHydrator(
		ISyncAPI syncApi,
		IDataLoadService dataLoadService,
		IAppGeneratedDataProvider dataProvider,
		IIsolatedReadCommittedSyncSqlConnectionFactory connectionFactory,
		ISyncEntities syncEntities,
		DataCompressionType dataCompressionType,
		ISyncDataTypedColumnsProvider syncDataTypedColumnsProvider,
		DataLoadSessionFactory dataLoadSessionFactory
	)
	{
		_syncApi = syncApi;
		_dataLoadService = dataLoadService;
		_dataProvider = dataProvider;
		_connectionFactory = connectionFactory;
		_syncEntities = syncEntities;
		_dataCompressionType = dataCompressionType;
		_syncDataTypedColumnsProvider = syncDataTypedColumnsProvider;
		_dataLoadSessionFactory = dataLoadSessionFactory;
	}

	public void HydrateProjectItems(IEnumerable<int> projectItemIds)
	{
		var success = true;

		// Only items that have an app-generated data id and whose ID is in the requested set are
		// kept. They are grouped by SourceID so that each source is started and finished once.
		var groupedAppGeneratedItems = _syncEntities.EFItems
			.Where(item => item.AppGeneratedDataId != null && projectItemIds.Contains(item.ID))
			.GroupBy(item => item.SourceID);

		foreach (var group in groupedAppGeneratedItems)
		{
			// Every item in a group shares the same SourceID, so the first item's Source stands
			// for the whole group.
			var source = group.First().Source;
			// The RHS of &= is always evaluated, so every source is attempted even after an
			// earlier one has failed.
			success &= TryHydrateAppGeneratedItemsForSource(source, group);
		}

		if (!success)
		{
			throw new InvalidOperationException(
				"One or more app generated items failed the pre-build hydration step."
			);
		}
	}

	/// <summary>
	/// Returns false if any item in the source failed. A failure is logged and reported per item,
	/// and the loop moves on to the next item. The local named response is true when at least one
	/// item failed.
	/// </summary>
	private bool TryHydrateAppGeneratedItemsForSource(EFSource source, IEnumerable<EFItem> appGeneratedItems)
	{
		_syncApi.Sources.Start(source.Name);
		var response = false;

		foreach (var appGeneratedItem in appGeneratedItems)
		{
			_syncApi.Items.Start(source.Name, appGeneratedItem.Name);
			try
			{
				// A missing metadata value throws here. The throw is caught below and counts as a
				// failure for this item.
				var metadata = _dataProvider
					.GetMetadata((AppGeneratedDataId)appGeneratedItem.AppGeneratedDataId.Value)
					.GetValueOrThrow("No metadata was present.");

				if (ItemShouldBeHydrated(metadata, appGeneratedItem))
				{
					HydrateItem(appGeneratedItem);
				}

				// End is reported for the item even when hydration was skipped, with 0 passed as
				// the last argument.
				_syncApi.Items.End(source.Name, appGeneratedItem.Name, 0);
			}
			catch (Exception ex)
			{
				__logger.Error(ex, "Failed to hydrate app generated item {ItemId}.", appGeneratedItem.ID);

				_syncApi.Items.Fail(source.Name, appGeneratedItem.Name, ex.Message);
				response = true;
			}
		}

		// A source with any failed item gets Fail and never reaches Process or End.
		if (response)
		{
			_syncApi.Sources.Fail(source.Name, "Failed to hydrate one or more app generated items.");
			return false;
		}

		_syncApi.Sources.Process(source.Name);
		_syncApi.Sources.End(source.Name);

		return true;
	}

	private bool ItemShouldBeHydrated(AppGeneratedMetadata metadata, EFItem appGeneratedItem)
	{
		__logger.Info("Item {ItemId} last updated at {VersionTimeStamp}. Last sync process was {LastSyncProcess}.", appGeneratedItem.ID, metadata.VersionTimeStamp, appGeneratedItem.LastSyncProcess);
		// The item is skipped when it has been synced at or after the data version. For example,
		// VersionTimeStamp 10:00 with LastSyncProcess 10:05 is skipped. A null LastSyncProcess
		// always hydrates.
		if (appGeneratedItem.LastSyncProcess != null && metadata.VersionTimeStamp <= appGeneratedItem.LastSyncProcess)
		{
			__logger.Info("Data for Item {ItemId} is current, skipping hydration of item.", appGeneratedItem.ID);
			return false;
		}

		return true;
	}

	private void HydrateItem(EFItem appGeneratedItem)
	{
		__logger.Info("Attempting to hydrate item {ItemId}.", appGeneratedItem.ID);

		// The item's table is read from the "sync" schema, using the item's ObjectName as the
		// table name.
		var rawColumns = GetRawColumns((Identifier)"sync", (Identifier)appGeneratedItem.ObjectName);

		var appGeneratedData = FetchData(appGeneratedItem.ID, (AppGeneratedDataId)appGeneratedItem.AppGeneratedDataId.Value);
		// The check runs before any session is started, so a layout mismatch throws without
		// staging anything.
		VerifyColumnDefinitionsMatch(rawColumns, appGeneratedData.Records.Columns);

		var dataLoadSession = _dataLoadSessionFactory.StartSession(
			appGeneratedItem,
			new ExplicitSessionColumnsProvider(rawColumns),
			false,
			_dataCompressionType
		);

		// Staging and loading share the same session and short-circuit evaluator. Staging must
		// complete first, because LoadFromStaged reads from the temp table it fills.
		var dataTableData = new DataTableData(dataLoadSession, appGeneratedData.Records);
		var shortCircuitEvaluator = new ItemLogShortCircuitEvaluator(_connectionFactory);
		StageData(appGeneratedItem.ID, dataTableData, shortCircuitEvaluator);
		LoadFromStaged(appGeneratedItem.ID, dataLoadSession, shortCircuitEvaluator);
	}

	private AppGeneratedData FetchData(int itemId, AppGeneratedDataId appGeneratedId)
	{
		var timer = Stopwatch.StartNew();

		var appGeneratedData = _dataProvider.GetData(appGeneratedId).GetValueOrThrow();

		var dataTable = appGeneratedData.Records;
		__logger.Info("Fetched data with {NumColumns} columns and {NumRows} rows for item {ItemId} in {Elapsed}.", dataTable.Columns.Count, dataTable.Rows.Count, itemId, timer.Elapsed);

		return appGeneratedData;
	}

	private List<SyncDataTypedColumn> GetRawColumns(Identifier schema, Identifier objectName)
	{
		// "top 0" returns no rows, so the reader yields only the column schema of the table.
		var sqlDescribeStatement = $@"select top 0 * from {schema}.{objectName}";
		using var connection = _connectionFactory.CreateSqlConnection();
		using var schemaCommand = connection.CreateSqlCommand(sqlDescribeStatement);
		using var dataReader = schemaCommand.ExecuteReader();

		// SyncRowNumber is dropped, so it is neither expected from the inbound data nor passed to
		// the session columns.
		return _syncDataTypedColumnsProvider.GetColumnsFromDataReader(dataReader)
			.Where(column => column.Name != "SyncRowNumber")
			.ToList();
	}

	/// <summary>
	/// Compares the SQL table's columns with the DataTable's columns. It collects three problems:
	/// table columns absent inbound, inbound columns absent from the table, and inbound columns
	/// whose CLR type differs. All problems are reported in one exception.
	/// </summary>
	private void VerifyColumnDefinitionsMatch(List<SyncDataTypedColumn> sqlTableColumns, DataColumnCollection dataTableColumns)
	{
		var sqlTableColumnDefinitions = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
		var missingInbound = new HashSet<string>();
		var missingStored = new HashSet<string>();
		var mismatchInbound = new List<DataColumn>();

		// Build initial column list from the Data Item as it exists in the database.
		foreach (var c in sqlTableColumns)
		{
			// Keyed case-insensitively, so "Amount" inbound matches "amount" in the table. A later
			// column with the same name overwrites an earlier one.
			sqlTableColumnDefinitions[c.Name] = c.ClrType;
			if (!dataTableColumns.Contains(c.Name))
			{
				missingInbound.Add(c.Name);
				continue;
			}
		}

		// Verify column list against the DataTable with a sql lookup built from inbound column names.
		foreach (var c in dataTableColumns.Cast<DataColumn>())
		{
			if (!sqlTableColumnDefinitions.TryGetValue(c.ColumnName, out var typeInStored))
			{
				missingStored.Add(c.ColumnName);
				continue;
			}

			// Types must be identical. For example, an inbound Int32 against a stored Int64 is
			// reported as a mismatch.
			if (c.DataType != typeInStored)
			{
				mismatchInbound.Add(c);
			}
		}
		if (missingInbound.Any() || missingStored.Any() || mismatchInbound.Any())
		{
			var exceptionMessage = "";
			if (missingInbound.Any())
			{
				exceptionMessage += "The following inbound columns were missing:" + Environment.NewLine;
				exceptionMessage += string.Join(Environment.NewLine, missingInbound) + Environment.NewLine;
			}
			if (missingStored.Any())
			{
				exceptionMessage += "The following inbound columns were not present on the existing table definition:" + Environment.NewLine;
				exceptionMessage += string.Join(Environment.NewLine, missingStored) + Environment.NewLine;
			}
			if (mismatchInbound.Any())
			{
				var columnDataTypeErrors = mismatchInbound.Select(column => $@"{column.ColumnName} => {column.DataType}");
				exceptionMessage += "The following inbound columns had data types that did not match the existing table definition:" + Environment.NewLine;
				exceptionMessage += string.Join(Environment.NewLine, columnDataTypeErrors);
			}

			throw new InvalidOperationException(exceptionMessage);
		}
	}

	private void StageData(int itemId, DataTableData dataTableData, ShortCircuitEvaluator shortCircuitEvaluator)
	{
		var timer = Stopwatch.StartNew();
		_dataLoadService.StageInTempTable(dataTableData, shortCircuitEvaluator);
		__logger.Info("Staged data for item {ItemId} in temp table in {Elapsed}.", itemId, timer.Elapsed);
	}

	private void LoadFromStaged(int itemId, DataLoadSession dataLoadSession, ShortCircuitEvaluator shortCircuitEvaluator)
	{
		_dataLoadService.LoadFromStaged(dataLoadSession, shortCircuitEvaluator);
		__logger.Info("Loaded data for item {ItemId} in {Elapsed}.", itemId, dataLoadSession.Elapsed);
	}
}
