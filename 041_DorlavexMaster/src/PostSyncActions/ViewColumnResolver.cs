/*
 * Works out which columns a piece of user SQL would return, for super users only. It asks the sync
 * view preview creator to build a view over the SQL in the sync schema with no rows requested. It
 * then reads just the column list from an empty first page. Setup failures become
 * BadRequestException, carrying the chain of error messages.
 */
using Dorlavex.Master.Caches;
using Dorlavex.Master.Handlers.SqlPreview;
using Dorlavex.SharedModels;
using Shared.Exceptions;

namespace Dorlavex.Master.PostSyncActions
{
    public class ViewColumnResolver : IViewColumnResolver
    {
        private readonly IAuthorisationRequestor _authorisationRequestor;
        private readonly ISyncViewPreviewCreator _syncViewPreviewCreator;

        private const int QUERY_TIMEOUT = 30;

        public ViewColumnResolver(ISyncViewPreviewCreator syncViewPreviewCreator, IAuthorisationRequestor authorisationRequestor)
        {
            _authorisationRequestor = authorisationRequestor;
            _syncViewPreviewCreator = syncViewPreviewCreator;
        }

        public ResolveColumnsResponse ResolveColumns(PostSyncActionPreviewRequest request)
        {
            GuardAuthorisation();

            // Null, empty or whitespace-only SQL is rejected before any database call.
            if (string.IsNullOrWhiteSpace(request.Sql))
            {
                throw new BadRequestException("Please supply SQL to preview.");
            }

            try
            {
                var result = _syncViewPreviewCreator.CreateView(new SqlPreviewQuery
                {
                    Schema = "[sync]",
                    Sql = request.Sql, // MUST be passed to the sync db as is because it is effectively user input.
                    Top = 0,
                    Timeout = QUERY_TIMEOUT
                });

                return new ResolveColumnsResponse
                {
                    Columns = result.GetPage(0, 0).Columns
                }; ;
            }
            catch (SqlPreviewSetupException e)
            {
                // The message includes up to two levels of inner messages, and a missing inner
                // exception leaves an empty line. Other exception types pass through unchanged.
                throw new BadRequestException($"{e.Message}:\n{e.InnerException?.Message}\n{e.InnerException?.InnerException?.Message}");
            }

        }
        /// <summary>
        /// This repeats the base service's rule and message, since this class does not inherit that
        /// guard.
        /// </summary>
        private void GuardAuthorisation()
        {
            if (!_authorisationRequestor.IsSuperUser())
            {
                throw new NotAuthorisedException("You are not authorised to edit post-sync tasks.");
            }
        }
    }
}
