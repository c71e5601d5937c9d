/*
 * Returns the rows of a cube dimension, optionally filtered by a case-insensitive text match
 * against every column. The rows come back together with a flag that says whether a further page
 * exists. GetAll always passes getAll: true, so that call returns every matching row and
 * hasMoreItems is false.
 */
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Http;
using Dorlavex.Loggers;

namespace Dorlavex.Controllers.API.Rebates
{
    [RoutePrefix("rebates/api/entities")]
    public class EntitiesController : BaseApiController
    {
        /// <summary>
        /// Rows per page when paging is applied.
        /// </summary>
        const int PageSize = 100;

        [HttpGet]
        [Route("all")]
        public object GetAll(int databaseId, string dimension, string query = null)
        {
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
            return GetEntities(databaseId, dimension, query, getAll: true);
        }

        object GetEntities(int databaseId, string dimension, string query = null, bool getAll = false
            , int page = 1)
        {
            var entities = AppContext.Rebates.Cube.GetDimensionEntities(databaseId, dimension);
            System.Collections.Generic.IEnumerable<DataRow> entityRows = entities.AsEnumerable();

            // A row is kept if any of its cells, turned into a string and upper-cased, contains
            // the upper-cased query. A null or blank query keeps all rows.
            if (!string.IsNullOrWhiteSpace(query))
            {
                entityRows = entityRows.Where(r => r.ItemArray.Any(
                    i => i.ToString().ToUpper().Contains(query.ToUpper())
                ));
            }

            // The count is taken after filtering but before paging, so hasMoreItems is based on
            // the total number of filtered rows.
            var count = entityRows.Count();

            if (!getAll)
            {
                // Pages are 1-based. Page 2 skips 100 rows and takes the next 100.
                entityRows = entityRows
                    .Skip(((page - 1) * PageSize))
                    .Take(PageSize);
            }
            
            // CopyToDataTable throws on an empty sequence, so in that case the original table is
            // cleared instead, which keeps its columns but removes its rows.
            if (entityRows.Any())
            {
                entities = entityRows.CopyToDataTable();
            }
            else
            {
                entities.Clear();
            }

            // For example, with 250 matches and paging on, page 2 gives 250 > 200, so hasMoreItems
            // is true, while page 3 gives 250 > 300, which is false.
            return new
            {
                data = entities,
                hasMoreItems = !getAll && count > (page * PageSize)
            };
        }
    }
}
