/*
 * Request body for an account-mapping update: the edited table, plus lists of dimensions to
 * delete, dimension renames as from/to pairs, and custom sort orders per dimension.
 */
using System.Collections.Generic;
using System.Data;

namespace Dorlavex.Controllers.API.Databases
{
    public class UpdateAccountMappingRequest
    {
        public DataTable DataTable { get; set; }

        /// <summary>
        /// The lists start empty, so a request that omits them carries no changes rather than null.
        /// </summary>
        public List<string> DimensionsToBeDeleted { get; set; } = new List<string>();
        
        public List<UpdateDimensionNameValues> UpdatedDimensionNames { get; set; } = new List<UpdateDimensionNameValues>();

        public List<UpdateCustomSortOrder> CustomSortOrders { get; set; } = new List<UpdateCustomSortOrder>();
    }

    public class UpdateDimensionNameValues
    {
        public string FromValue { get; set; }
        public string ToValue { get; set; }
    }

    public class UpdateCustomSortOrder
    {
        public string DimensionName { get; set; }
        public string SortOrder { get; set; }
    }
}
