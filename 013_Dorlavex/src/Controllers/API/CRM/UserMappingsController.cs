/*
 * Reads and bulk-replaces the links between users and CRM items of a given mapping type. The GET
 * reads flat DataTable rows for one page and groups them by UserID. Each group becomes one
 * ApiUserMappingModel, with the comma-separated codes in a row split into lists. The PUT does the
 * reverse: it flattens the nested request into one UserMapping per code, tags each with the
 * request's Type, and passes the whole list to ReplaceAllForUsers in one call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Http;
using Newtonsoft.Json;
using Dorlavex.CRM.Models;
using Dorlavex.Identity;
using Shared.Helpers;

namespace Dorlavex.Controllers.API.CRM
{
    [RoutePrefix("crm/api/user-mappings")]
    public class UserMappingsController : BaseApiController
    {
        public class ApiPostUserMappingsModel
        {
            public string Type { get; set; }
            public List<ApiUserMappingModel> UserMappings { get; set; } = new List<ApiUserMappingModel>();
        }

        [Route("existing-mappings")]
        [HttpGet]
        public List<ApiUserMappingModel> GetAllUsersAndAnyExistingMappings([FromUri] PageRequest pageRequest, string mappingType)
        {
            string masterDbName = AppContext.GetMasterDatabaseName();
            // Skip and Take are applied in the query, so grouping below only merges rows that fall
            // on this page.
            DataTable result = AppContext.CRM.UserMappings.GetUserMappings(masterDbName, mappingType, pageRequest.Skip, pageRequest.Take);
            var userMappings = new List<ApiUserMappingModel>();

            // The header total comes from GetUserCount, a count of users, not of the DataTable
            // rows read above.
            AddEnumerableHeaders(AppContext.CRM.UserMappings.GetUserCount(masterDbName));

            foreach (DataRow row in result.Rows)
            {
                int? mappedItemId = row.Field<int?>("MappedItemID");
                // The Mappings column holds codes joined by commas; "A,B" becomes ["A","B"], and a
                // null column stays null.
                List<string> codes = row.Field<string>("Mappings")?.Split(',').ToList();
                string source = row.Field<string>("SyncSource");
                string item = row.Field<string>("SyncItem");
                int userID = row.Field<int>("UserID");
                string userName = row.Field<string>("UserName");

                var rowModel = new UserMappingModelRow
                {
                    Codes = codes,
                    Item = item,
                    MappedItemID = mappedItemId,
                    Source = source
                };

                // A linear search over users built so far merges every row with the same UserID
                // into one entry.
                ApiUserMappingModel existing = userMappings.SingleOrDefault(um => um.UserID == userID);
                // The first row for a user creates the entry, so a user whose rows have null codes
                // still appears, with an empty Mappings list.
                if (existing == null)
                {
                    existing = new ApiUserMappingModel
                    {
                        UserID = userID,
                        UserName = userName
                    };
                    userMappings.Add(existing);
                }


                // only add if there are mappings
                if (codes != null)
                {
                    existing.Mappings.Add(rowModel);
                }
            }

            return userMappings;
        }

        [HttpPut]
        [Route("replace-all-for-users")]
        public void ReplaceAllForUsers(ApiPostUserMappingsModel apiPostUserMappingsModel)
        {
            var contextMappings = new List<UserMapping>();

            foreach (ApiUserMappingModel userMapping in apiPostUserMappingsModel.UserMappings)
            {
                foreach(UserMappingModelRow row in userMapping.Mappings)
                {
                    // .Value throws when a posted row has no MappedItemID, so every row sent must
                    // carry one.
                    var mappedItemId = row.MappedItemID.Value;

                    // Codes defaults to an empty list, so this check tells rows with codes apart
                    // from rows without any.
                    if (row.Codes.Any())
                    {
                        // Each code becomes its own mapping; codes ["A","B"] for user 5 and item 9
                        // give (5,9,"A") and (5,9,"B"), both with the request's Type.
                        contextMappings.AddRange(row.Codes.Select(code => CreateContextMappingModel(userMapping.UserID, mappedItemId, code, apiPostUserMappingsModel.Type)));
                    }
                    else
                    {
                        // A row with no codes still yields one mapping with a null linking code,
                        // so the item link itself is kept.
                        contextMappings.Add(CreateContextMappingModel(userMapping.UserID, mappedItemId, null, apiPostUserMappingsModel.Type));
                    }
                }
            }

            // The flattened list for all posted users goes to the context in a single call.
            AppContext.CRM.UserMappings.ReplaceAllForUsers(contextMappings);
        }

        /// <summary>
        /// Builds an API model from a user's id, name and mapping rows.
        /// </summary>
        static ApiUserMappingModel CreateApiMappingModel(int userID, string userName, List<UserMappingModelRow> mappings)
        {
            return new ApiUserMappingModel
            {
                UserID = userID,
                UserName = userName,
                Mappings = mappings
            };
        }

        /// <summary>
        /// Turns one user, item and code into a UserMapping; the code is stored as
        /// SyncItemLinkingCode.
        /// </summary>
        static UserMapping CreateContextMappingModel(int userID, int mappedItemID, string syncItemLinkingCode, string type)
        {
            return new UserMapping
            {
                MappedItemID = mappedItemID,
                SyncItemLinkingCode = syncItemLinkingCode,
                Type = type,
                UserID = userID
            };
        }
    }
}
