/*
 * Paging and sorting request for a collection, handled by CollectionQueryHandler.
 */
using System.Collections.Generic;

namespace Dorlavex.Models.WebApi.Mediator
{
    public class CollectionQuery : Shared.CQS.IQuery<IEnumerable<WebApiObject>>
    {
        private const string DEFAULT_SORT_COLUMN = "name";

        public List<string> Includes;

        public int Skip { get; set; }

        /// <summary>
        /// Defaults to "name", so queries sort unless the caller clears it.
        /// </summary>
        public string SortColumn { get; set; } = DEFAULT_SORT_COLUMN;

        public bool SortDescending { get; set; }

        /// <summary>
        /// Zero Skip or Take means no paging step is applied.
        /// </summary>
        public int Take { get; set; }
    }
}
