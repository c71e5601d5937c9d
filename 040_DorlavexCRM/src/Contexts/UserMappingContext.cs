using Dorlavex.CRM.Entities;
using Dorlavex.CRM.Models;
using Shared.Extensions;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Dorlavex.CRM.Contexts
{
    /// <summary>
    /// Links the owner codes found in mapped sync items to users of the master database, so that
    /// an update can set each contact's OwnerID (UpdateHelper.UpdateContactTransitionTableOwnerID).
    /// </summary>
    public class UserMappingContext : CRMEntityContext<UserMapping, EFUserMapping>
    {
        public UserMappingContext(CRMContext crm) : base(crm, () => crm.Entities) { }

        /// <summary>
        /// Removes every user mapping of the mapped item; the caller saves and authorises.
        /// </summary>
        internal void DeleteUserMappingsForItem(int mappedItemID)
        {
            CRM.Entities.EFUserMappings.RemoveRange(CRM.Entities.EFUserMappings.Where(um => um.MappedItemID == mappedItemID));
            CRM.Entities.SaveChanges();
        }

        /// <summary>
        /// The number of users (templates aside) in the master database, as paged by GetUserMappings.
        /// </summary>
        public int GetUserCount(string masterDatabaseName)
        {
            CRM.AuthoriseAdministrator();

            return CRM.SqlConnection.IntegerReturnZero(
                $"select count(*) from {masterDatabaseName.QuoteIdentifier()}.[dbo].[Users] where [IsTemplate] = 0");
        }

        /// <summary>
        /// One page of users (by name; a Take of 0 means all), each with one row per mapped item it
        /// has mappings of the given type for: UserID, UserName, MappedItemID, SyncSource, SyncItem
        /// and Mappings, the item's linking codes joined by commas. A user without mappings has
        /// one row with nulls.
        /// </summary>
        public DataTable GetUserMappings(string masterDatabaseName, string mappingType, int skip, int take)
        {
            CRM.AuthoriseAdministrator();

            var sql = $@"with [PagedUsers] as
                        (
                            select [ID], [Name]
                            from {masterDatabaseName.QuoteIdentifier()}.[dbo].[Users]
                            where [IsTemplate] = 0
                            order by [Name], [ID]
                            offset @skip rows {(take > 0 ? "fetch next @take rows only" : "")}
                        )
                        select
                            u.[ID] as [UserID],
                            u.[Name] as [UserName],
                            mi.[ID] as [MappedItemID],
                            mi.[SyncSource],
                            mi.[SyncItem],
                            stuff((
                                select ',' + codes.[SyncItemLinkingCode]
                                from [dbo].[UserMapping] codes
                                where codes.[UserID] = u.[ID] and codes.[MappedItemID] = mi.[ID] and codes.[Type] = @mappingType and codes.[SyncItemLinkingCode] is not null
                                order by codes.[SyncItemLinkingCode]
                                for xml path(''), type
                            ).value('.', 'nvarchar(max)'), 1, 1, '') as [Mappings]

                        from [PagedUsers] u

                        left outer join (select distinct [UserID], [MappedItemID] from [dbo].[UserMapping] where [Type] = @mappingType) um
                            on um.[UserID] = u.[ID]

                        left outer join [dbo].[MappedItem] mi
                            on mi.[ID] = um.[MappedItemID]

                        order by u.[Name], u.[ID], mi.[Sequence]";

            return CRM.SqlConnection.DataTable(sql,
                new SqlParameter("@skip", skip),
                new SqlParameter("@take", take),
                new SqlParameter("@mappingType", (object)mappingType ?? System.DBNull.Value));
        }

        /// <summary>
        /// For each user and type among the given mappings, the user's stored mappings of that type
        /// are replaced by the given ones.
        /// </summary>
        public void ReplaceAllForUsers(List<UserMapping> userMappings)
        {
            CRM.AuthoriseAdministrator();

            foreach (var userAndType in userMappings.Select(um => new { um.UserID, um.Type }).Distinct().ToList())
            {
                CRM.Entities.EFUserMappings.RemoveRange(CRM.Entities.EFUserMappings
                    .Where(um => um.UserID == userAndType.UserID && um.Type == userAndType.Type));
            }

            CRM.Entities.EFUserMappings.AddRange(CreateEntitiesFromModels(userMappings));
            CRM.Entities.SaveChanges();
        }
    }
}
