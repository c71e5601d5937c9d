/*
 * Describes, for one database, which users can reach it, which sub-database each is assigned to,
 * which dimensions, streams and measures they see, and which dimension filters restrict them.
 * Nested enums are written to JSON as names through StringEnumConverter, and user ID lists pass
 * through GlobalIdentifierListConverter<UserId>. Summary types carry counts and ID lists, while
 * the Details subclasses carry per-user entries built from UserDetails. Filters get canonical
 * strings so equal filters written in different orders give the same text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Dorlavex.Identity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Models
{
    public class BulkRestrictionSummary
    {
        public enum BooleanMode
        {
            And,
            Or
        }

        public enum ComparisonOperator
        {
            Equal,
            NotEqual,
        }

        public enum FilterCategory
        {
            NullFilter,
            Default,
            Normal
        }

        public enum ItemType
        {
            Dimension,
            Stream,
            Measure
        }

        public enum RestrictionSource
        {
            User,
            Default,
            PresumedDefault,
            NoAccess
        }

        public enum VisibilityState
        {
            Visible,
            Hidden
        }

        public class DimensionFilter
        {
            public string DimensionName { get; set; }

            [JsonConverter(typeof(StringEnumConverter))]
            public BooleanMode Type { get; set; }

            public List<DimensionFilterCondition> Conditions { get; set; }

            /// <summary>
            /// Sorts the condition strings so that condition order does not change the result.
            /// Example: DimensionName "Region", Type And, conditions "Name:Equal:B,A" and
            /// "Code:NotEqual" give "Region:And:Code:NotEqual:;Name:Equal:A,B". A null Conditions
            /// list throws in Select.
            /// </summary>
            public string ToCanonicalString()
            {
                var conditions = Conditions.Select(c => c.ToCanonicalString()).OrderBy(s => s);
                return $"{DimensionName}:{Type}:{string.Join(";", conditions)}";
            }
        }

        public class DimensionFilterCondition
        {
            public string Property { get; set; }

            [JsonConverter(typeof(StringEnumConverter))]
            public ComparisonOperator Type { get; set; }

            public List<string> Values { get; set; }

            /// <summary>
            /// Values are sorted with the default comparer before joining, so ["B","A"] and
            /// ["A","B"] both give "A,B". Null Values gives an empty tail, as in "Code:NotEqual:".
            /// </summary>
            public string ToCanonicalString()
            {
                var values = this.Values != null ? string.Join(",", this.Values.OrderBy(v => v)) : string.Empty;
                return $"{Property}:{Type}:{values}";
            }
        }

        public class DimensionFilterSet
        {
            public string DimensionDisplayName { get; set; }

            public string DimensionName { get; set; }

            public string DimensionID { get; set; }

            /// <summary>
            /// Counts only filters whose category is not NullFilter; a null Filters list counts as
            /// 0.
            /// </summary>
            public int FilterCount => Filters?.Where(f => f.Category != FilterCategory.NullFilter).Count() ?? 0;

            public List<FilterSummary> Filters { get; set; }
        }

        public class FilterSummary
        {
            [JsonConverter(typeof(StringEnumConverter))]
            public FilterCategory Category { get; set; }

            /// <summary>
            /// Derived from UserIDs, so it cannot disagree with the list; null gives 0.
            /// </summary>
            public int UserCount => UserIDs?.Count ?? 0;

            [JsonConverter(typeof(GlobalIdentifierListConverter<UserId>))]
            public List<int> UserIDs { get; set; }

            public DimensionFilter Filter { get; set; }
        }

        public abstract class ItemVisibilityBase
        {
            public string ItemID { get; set; }

            public string ItemDisplayName { get; set; }

            /// <summary>
            /// Set separately from any user lists, so nothing here keeps the counts in step with
            /// VisibleUserIDs or HiddenUserIDs.
            /// </summary>
            public int VisibleCount { get; set; }

            public int HiddenCount { get; set; }

            [JsonConverter(typeof(StringEnumConverter))]
            public VisibilityState DefaultRestrictionState { get; set; }

            [JsonConverter(typeof(StringEnumConverter))]
            public ItemType ItemType { get; set; }
        }

        public class ItemVisibilitySummary : ItemVisibilityBase
        {
            [JsonConverter(typeof(GlobalIdentifierListConverter<UserId>))]
            public List<int> VisibleUserIDs { get; set; }

            [JsonConverter(typeof(GlobalIdentifierListConverter<UserId>))]
            public List<int> HiddenUserIDs { get; set; }
        }

        public class UserDetails
        {
            /// <summary>
            /// Every user property below reads through the stored model on each access, so a null
            /// user gives no error here but throws on the first read.
            /// </summary>
            public UserDetails(IUserModel user, RestrictionSource restrictionSource)
            {
                User = user;
                RestrictionSource = restrictionSource;
            }

            /// <summary>
            /// Private, so Json.NET does not write it by default; only the projected properties
            /// reach the JSON.
            /// </summary>
            private IUserModel User { get; }

            [JsonConverter(typeof(GlobalIdentifierConverter<UserId>))]
            public int UserID => User.ID;

            /// <summary>
            /// Casts the model to Users.IUserIdentifier, and the cast throws InvalidCastException
            /// on reading if the model does not implement it.
            /// </summary>
            public Guid UserGlobalID => ((Users.IUserIdentifier)User).GlobalID;

            public string DisplayName => User.Name;

            public string GroupName => User.Group;

            public string TerritoryName => User.Territory;

            public string TeamName => User.Team;

            [JsonConverter(typeof(StringEnumConverter))]
            public RestrictionSource RestrictionSource { get; private set; }
        }

        public class UserItemVisibility
        {
            public UserDetails UserDetails { get; set; }

            [JsonConverter(typeof(StringEnumConverter))]
            public VisibilityState Visibility { get; set; }
        }

        public class ItemVisibilityDetails : ItemVisibilityBase
        {

            public List<UserItemVisibility> UserVisibilities { get; set; }
        }

        public class SubDatabaseAssignmentSummary
        {
            public bool IsNull { get; set; }

            public string SubDatabaseName { get; set; }

            public int AssignedCount { get; set; }
        }

        public class SubDatabaseAssignmentDetails : SubDatabaseAssignmentSummary
        {
            public List<UserDetails> Users { get; set; }
        }

        public string DatabaseID { get; set; }

        public string DatabaseDisplayName { get; set; }

        [JsonConverter(typeof(GlobalIdentifierListConverter<UserId>))]
        public List<int> UserIDsWithAccess { get; set; }

        [JsonConverter(typeof(GlobalIdentifierListConverter<UserId>))]
        public List<int> UserIDsWithoutAccess { get; set; }

        /// <summary>
        /// Plain settable counts, not computed from the user ID lists above.
        /// </summary>
        public int UsersWithAccessCount { get; set; }

        public int UsersWithoutAccessCount { get; set; }

        public bool CountsIncludeUsersWithoutAccess { get; set; }

        public List<SubDatabaseAssignmentSummary> SubDatabases { get; set; }

        public List<ItemVisibilitySummary> DimensionVisibilities { get; set; }

        public List<ItemVisibilitySummary> StreamVisibilities { get; set; }

        public List<ItemVisibilitySummary> MeasureVisibilities { get; set; }

        public List<DimensionFilterSet> Filters { get; set; }
    }
}
