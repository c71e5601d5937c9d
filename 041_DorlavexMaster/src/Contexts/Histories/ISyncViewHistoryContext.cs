/*
 * Declares the sync view history store on the same pattern as the script history, except that
 * views arrive as ItemDto values. The SyncViewHistory model is written with its full namespace
 * everywhere it appears.
 */
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using Shared.ContextHelpers;
using Shared.EF;
using Shared.Extensions;
using Shared.Helpers;

namespace Dorlavex.Master.Contexts.Histories;

public interface ISyncViewHistoryContext : IEntityTypeContext<Dorlavex.Master.Models.History.SyncViewHistory, EFSyncViewHistory>
{
	/// <summary>
	/// The update variant needs both the new and the previous ItemDto, plus the comment and the
	/// principal name.
	/// </summary>
	void CreateFromSyncViewUpdate(ItemDto updatedModel, ItemDto previousModel, string comment, string principalName);
	void CreateFromSyncView(ItemDto model, string comment, string principalName);
	Dorlavex.Master.Models.History.SyncViewHistory GetByID(int id);
	Dorlavex.Master.Models.History.SyncViewHistory GetLatestForViewID(int viewID);
	PageResponse<Dorlavex.Master.Models.History.SyncViewHistory> GetAllForView(PageRequest request, int viewID);
	void PatchViewHistoryComment(int historyID, string comment);
}
