using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Dorlavex.Master.Models.Project;
using Dorlavex.Master.Models.RealTime;
using Dorlavex.Master.RealTime;
using Shared.CQS;

namespace Dorlavex.Master.Contexts.Item;

using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Server.Item;
using Dorlavex.Sync.Server.ItemData;
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Helpers.QueryPlan;
using CSharpFunctionalExtensions;
using Helpers;
using Models;
using MassTransit;
using NLog;
using Dorlavex.Master.Contexts.Item.Storage;
using Dorlavex.MultiLingual;
using Dorlavex.Sync.Client;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Processing.Item;
using Dorlavex.Sync.Processing.Settings;
using Shared.Helpers;
using Shared.Sql.Connection;

/// <summary>
/// if it is required by the user to know the high water mark you need to send the quoteDateHwm as false and then parse it back to a datetime2.
/// either way if you want to use it on a query you should use the GetHighWaterMarkQueryPart which will return you the query string of the hwm inside it's correct quotes
/// </summary>
public interface IItemHighWaterMarkFinder
{
	/// <summary>
	/// Works out the high water mark, which is the largest value in hwmColumnName. With quoting on,
	/// a date comes back quoted ready for SQL.
	/// </summary>
	string GetHighWaterMark(string sourceName, string itemName, string hwmColumnName, bool quoteDateHwm = true);
	/// <summary>
	/// The filters narrow which rows count toward the high water mark.
	/// </summary>
	string GetHighWaterMark(string sourceName, string itemName, string hwmColumnName, List<HwmFilterDto> hwmFilters, bool quoteDateHwm = true);
	string GetHighWaterMark(int itemID);
	string GetHighWaterMark(int itemID, List<HwmFilterDto> hwmFilters);

	/// <summary>
	/// This can be used to determine if the item should be resynced or copied forward from the last sync
	/// Example if the item had a HWM of 10 days and the row count at max hwm is 5000 it had better rerun this days worth of data to ensure old data isn't missing
	///	but if the HWM is 3 and the row count at the max hwm is 5000 it might be okay to just start from this dates forward
	/// </summary>
	int GetRowCountAtMaxHighWaterMark(int itemID);
	int GetRowCountAtMaxHighWaterMark(int itemID, List<HwmFilterDto> hwmFilters);
}

/// <summary>
/// Result of processing a direct upload: whether an existing item was replaced, and the item IDs
/// involved.
/// </summary>
public interface IProcessUploadedFileResult
{
	bool ItemWasReplaced { get; set; }

	IList<int> Items { get; set; }
}

public interface IDirectUploadProcessor
{
	/// <summary>
	/// Loads an uploaded file into a data item of the source; hasHeaderRow says whether the first
	/// row holds column names.
	/// </summary>
	IProcessUploadedFileResult ProcessUploadedFile(string uploadedFilePath, bool hasHeaderRow, string fileType, string dataItemName, int sourceID);
}
