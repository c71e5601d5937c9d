/*
 * Service-level operations on post-sync actions. They cover paging, create, read, update, delete,
 * promote, demote, revert from history, logs and histories. They also cover view creation and an
 * estimated query plan. Members take plain int IDs and return DTOs.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.PostSyncActions;
using Dorlavex.ETL.PostSyncActions.Jobs;
using Dorlavex.Master.Helpers.QueryPlan;
using Dorlavex.Master.PostSyncActions.CreateOrUpdate;
using Dorlavex.Master.PostSyncActions.PostSyncActionHistories;
using Dorlavex.Master.PostSyncActions.Read;
using Dorlavex.Master.PostSyncActions.Revert;
using Shared.Helpers;

namespace Dorlavex.Master.PostSyncActions
{
    public interface IPostSyncActionService
	{
		PageResponse<PostSyncActionSummary> GetCollectionPage(int sourceID, PageRequest pageRequest);
		/// <summary>
		/// This is the only member that returns a Result; the others return DTOs, pages, a plan or
		/// void, so their failure path is not in the signature.
		/// </summary>
		Result CreateViewForPostSyncAction(int sourceId, int actionId);
        IEnumerable<PostSyncActionDtoWithSourceDetails> GetAll();
        /// <summary>
        /// There are two Delete overloads: this one takes a list of action IDs and the one below a
        /// single ID, and both need the session ID.
        /// </summary>
        void Delete(int sourceId, List<int> actionIds, string sessionId);
		void Demote(int sourceId, int actionId, string sessionId);
		void Promote(int sourceId, int actionId, string sessionId);
		PostSyncActionDto Create(int sourceId, PostSyncActionCreateOrUpdateRequest dto, string sessionId);
		PostSyncActionDto Get(int sourceId, int actionId);
		PostSyncActionDto Update(int sourceId, int actionId, PostSyncActionCreateOrUpdateRequest dto, string sessionId);
		void Delete(int sourceId, int actionId, string sessionId);
		PostSyncActionDto GetPostSyncActionFromStagingItem(string targetSourceName, string targetItemName);
		/// <summary>
		/// Takes the history ID to revert to plus a request body, and returns the resulting DTO.
		/// </summary>
		PostSyncActionDto Revert(int sourceId, int actionId, int historyId, PostSyncActionRevertRequest dto, string sessionId);
		PageResponse<PostSyncActionLogDto> GetLogsForAction(int sourceId, int actionId, PageRequest pageRequest);
		void DeleteLogsForAction(int sourceId, int actionId);
		PageResponse<PostSyncActionHistoryDto> GetHistoriesForAction(int sourceId, int actionId, PageRequest pageRequest);
		IQueryPlan GetEstimatedQueryPlan(int sourceId, int actionId);
	}
}
