/*
 * Declares the custom action history store: it creates entries from one custom action or from an
 * updated and previous pair, each with a comment, and also accepts a ready history model. Entries
 * are read by history ID, as the latest for a custom action, or as a page per custom action, and a
 * stored comment can be patched.
 */
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.History;
using Shared.ContextHelpers;
using Shared.Helpers;
using Shared.Extensions;

namespace Dorlavex.Master.Contexts.Histories
{
	public interface ICustomActionHistoryContext : IEntityTypeContext<CustomActionHistory, EFCustomActionHistory>
	{
		void CreateFromCustomActionUpdate(CustomAction updatedModel, CustomAction previousModel, string comment);
		void CreateFromCustomAction(CustomAction model, string comment);
		void Create(CustomActionHistory model);
		CustomActionHistory GetByID(int id);
		CustomActionHistory GetLatestForCustomActionID(int customActionID);
		PageResponse<CustomActionHistory> GetAllForCustomAction(PageRequest request, int customActionID);
		void PatchCustomActionHistoryComment(int historyID, string comment);
	}
}
