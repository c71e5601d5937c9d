/*
 * Creates or updates one post-sync action on a sync source, choosing by action name. After the
 * authorisation and source-ID guards it loads every sync source, finds the parent and looks for an
 * action with the requested name. No match creates the action; a match updates it through the
 * base-class flow, with this service's period-type provider and view-column resolver passed in.
 * The returned DTO is discarded.
 */
using Dorlavex.ETL;
using Dorlavex.ETL.PostSyncActions;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.App;
using Dorlavex.Master.PostSyncActions.CreateOrUpdate;
using Dorlavex.Master.SyncSources;
using Dorlavex.SharedModels;


namespace Dorlavex.Master.PostSyncActions
{
    public class PostSyncActionSolutionService : PostSyncActionServiceBase, IPostSyncActionSolutionService
    {
        private readonly ICustomPeriodTypeProvider _customPeriodTypeProvider;
        private readonly IViewColumnResolver _viewColumnResolver;

        public PostSyncActionSolutionService(IAuthorisationRequestor authorisationRequestor, ISyncSourceRepository syncSourceRepository, ISessionSummaryProvider sessionSummaryProvider, ICustomPeriodTypeProvider customPeriodTypeProvider, IViewColumnResolver viewColumnResolver)
            : base(authorisationRequestor, syncSourceRepository, sessionSummaryProvider)
        {
            _customPeriodTypeProvider = customPeriodTypeProvider;
            _viewColumnResolver = viewColumnResolver;
        }

        public void CreateOrUpdate(int sourceId, PostSyncActionCreateOrUpdateRequest createOrUpdateRequest, string sessionId)
        {
            GuardAuthorisation();
            // Only the source ID is checked, because the action is matched by name rather than by
            // ID.
            GuardIds(sourceId, null);

            var syncSources = GetSyncSources();
            var parentSource = GetParentSource(syncSources, sourceId);

            var existingAction = parentSource.Actions[(PostSyncActionName)createOrUpdateRequest.Name];
            if (existingAction == null)
            {
                CreateForSource(createOrUpdateRequest, syncSources, parentSource, _customPeriodTypeProvider, _viewColumnResolver, sessionId);
            }
            else
            {
                // The stored enable state overwrites the request's value, so this path changes the
                // action's content but leaves it enabled or disabled as it was.
                createOrUpdateRequest.IsEnabled = existingAction.IsEnabled;
                UpdateForSource(createOrUpdateRequest, syncSources, parentSource, existingAction, _customPeriodTypeProvider, _viewColumnResolver, sessionId);
            }
        }
    }
}
