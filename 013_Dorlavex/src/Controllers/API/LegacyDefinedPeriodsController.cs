/*
 * Deletes a defined period by id through the injected context and answers not found when no period
 * has that id. After the delete it clears the cached database metadata for the current user on
 * that period's database.
 */
using Dorlavex.Master.Contexts;
using Dorlavex.MultiLingual.LanguageResources;
using System.Net;
using System.Web.Http;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/legacy/defined-periods")]
    public class LegacyDefinedPeriodsController : LegacyBaseApiController
    {
        public LegacyDefinedPeriodsController(IDefinedPeriodContext definedPeriodContext)
        {
            DefinedPeriods = definedPeriodContext;
        }

        private IDefinedPeriodContext DefinedPeriods { get; }

        [Route("{id}")]
        [HttpDelete]
        [LegacyExceptionFilter]
        public void DeleteDefinedPeriod(int id)
        {
            var definedPeriod = DefinedPeriods.GetByID(id);

            if (definedPeriod == null)
            {
                ThrowExceptionWithMessage(HttpStatusCode.NotFound, Language.DefinedPeriodDoesNotExist);
                return;
            }

            // Both values are read before Delete runs, so the cache entry cleared afterwards
            // matches the period's database.
            var databaseId = definedPeriod.DatabaseID;
            var userId = appContext.Cache.UserID;

            DefinedPeriods.Delete(id);

            appContext.Cache.UserDatabaseMetadataCache.Clear(databaseId, userId);
        }
    }
}
