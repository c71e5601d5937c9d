/*
 * Declares the sync script history store, pairing the SyncScriptHistory model with its
 * EFSyncScriptHistory entity. Entries are created from one script or from an updated and previous
 * pair, and each create call also takes a comment and a principal name. Reads go by history ID, as
 * the latest for a script ID, or as a page per script.
 */
using Dorlavex.Master.Entities;
using Dorlavex.Master.Extensions;
using Dorlavex.Master.Helpers;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.History;
using Dorlavex.Sync.Entities;
using Shared.ContextHelpers;
using Shared.EF;
using Shared.Extensions;
using Shared.Helpers;

namespace Dorlavex.Master.Contexts.Histories
{
	public interface ISyncScriptHistoryContext : IEntityTypeContext<SyncScriptHistory, EFSyncScriptHistory>
	{
		void CreateFromSyncScriptUpdate(SyncScript updatedModel, SyncScript previousModel, string comment, string principalName);
		void CreateFromSyncScript(SyncScript model, string comment, string principalName);
		SyncScriptHistory GetByID(int id);
		SyncScriptHistory GetLatestForScriptID(int scriptID);
		PageResponse<SyncScriptHistory> GetAllForScript(PageRequest request, int scriptID);
		/// <summary>
		/// Takes the history entry's own ID, not the script ID, along with the new comment.
		/// </summary>
		void PatchScriptHistoryComment(int historyID, string comment);
	}
}
