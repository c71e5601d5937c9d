/*
 * Summarises, for one database and a list of users, which users can see each dimension, stream and
 * measure, which dimension filters they carry, and which sub database they are assigned to.
 * GetUserDatabases is the common entry point: it loads each user's UserDatabase row and pairs it
 * with a lazily parsed restriction, falling back to the database's "DefaultSplit" setting when the
 * row has no restriction XML, and maps users without a row to null. The public methods consume
 * that map. One builds the bulk summary of counts, filters and sub databases; the others return
 * per-user visibility, restriction source or sub database membership. The
 * treatNoAccessAsDefaultAccess flag decides whether users with no row are treated as if the
 * database default applied to them.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Models;
using Dorlavex.QueryModels;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using BulkRestrictionSummary = Dorlavex.Master.Models.BulkRestrictionSummary;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// Has no state beyond its four injected dependencies, and the internal constructor means
    /// instances are only created inside this assembly.
    /// </summary>
    public class RestrictionSummaryContext : IRestrictionSummaryProvider
    {
        /// <summary>
        /// Stores the dependencies as given, with no null checks.
        /// </summary>
        internal RestrictionSummaryContext(IDatabaseRepository databaseRepo, IDatabaseMetadataProvider databaseMetadataProvider, IDatabaseSettingsContext databaseSettingsContext, IUserDatabaseContext userDatabaseContext)
        {
            DatabaseRepository = databaseRepo;
            DatabaseMetadataProvider = databaseMetadataProvider;
            DatabaseSettingsContext = databaseSettingsContext;
            UserDatabaseContext = userDatabaseContext;
        }

        private IDatabaseRepository DatabaseRepository { get; }

        private IDatabaseMetadataProvider DatabaseMetadataProvider { get; }

        private IDatabaseSettingsContext DatabaseSettingsContext { get; }

        private IUserDatabaseContext UserDatabaseContext { get; }

        /// <summary>
        /// Pairs a UserDatabase row with the restriction that governs it, whether that is the
        /// user's own restriction or the database default.
        /// </summary>
        internal class UserDatabaseWithParsedRestriction
        {
            public UserDatabaseWithParsedRestriction(UserDatabase ud, Func<RestrictionXml> restriction, bool isDefault)
            {
                UserDatabase = ud;
                // Wrapping the factory in Lazy means the XML is parsed only when a caller reads
                // ParsedRestriction.Value, and at most once, so the visibility pass and the filter
                // pass reuse the same parsed object.
                ParsedRestriction = new Lazy<RestrictionXml>(restriction);
                IsRestrictionDefault = isDefault;
            }

            public UserDatabase UserDatabase { get; }

            public Lazy<RestrictionXml> ParsedRestriction { get; }

            /// <summary>
            /// True when the row's RestrictionXml was null or empty; ParsedRestriction then yields
            /// the database default, which is itself null if the database has no DefaultSplit
            /// setting.
            /// </summary>
            public bool IsRestrictionDefault { get; }
        }

        /// <summary>
        /// Returns one entry per distinct ID in userIDs, with a null value for users that have no
        /// row for this database; a repeated ID simply overwrites its own key. For example, userIDs
        /// [1, 2] where only user 1 has a row with empty XML gives {1: wrapper with
        /// IsRestrictionDefault true, 2: null}.
        /// </summary>
        internal Dictionary<int, UserDatabaseWithParsedRestriction> GetUserDatabases(IList<int> userIDs, int databaseID, RestrictionXml defaultRestriction = null)
        {
            // Because ??= also fires on an explicit null, callers that have already read the
            // default pass it in to avoid a second settings lookup and parse.
            defaultRestriction ??= GetDatabaseDefaultRestriction(databaseID);
            Dictionary<int, UserDatabaseWithParsedRestriction> result = new Dictionary<int, UserDatabaseWithParsedRestriction>();
            // ToDictionary throws if the repository returns two rows with the same UserID.
            var userDbsLookup = UserDatabaseContext.FindManyByDatabaseIDAndUserIDs(databaseID, userIDs).ToDictionary(ud => ud.UserID);
            foreach (var userID in userIDs)
            {
                if (!userDbsLookup.TryGetValue(userID, out var userDb))
                {
                    result[userID] = null;
                    continue;
                }

                // Each loop iteration gets its own userDb and flag, so every deferred parser
                // closes over its own row rather than the last one.
                var restrictionXmlPresent = !string.IsNullOrEmpty(userDb.RestrictionXml);
                result[userID] = new UserDatabaseWithParsedRestriction(
                    userDb,
                    restriction: () => restrictionXmlPresent
                        ? RestrictionXml.FromXml(userDb.RestrictionXml)
                        // other methods rely on this being null if UserDatabase not defined for user DB combo
                        : defaultRestriction,
                    isDefault: !restrictionXmlPresent);
            }

            return result;
        }

        private BulkRestrictionSummary.VisibilityState VisibilityFromBool(bool visible)
        {
            return visible ? BulkRestrictionSummary.VisibilityState.Visible : BulkRestrictionSummary.VisibilityState.Hidden;
        }

        /// <summary>
        /// An empty list means the restriction does not limit this item type, so the item is
        /// Visible. Otherwise the item is Visible only when an entry's Name equals name exactly
        /// (case-sensitive). For example, a list [Region, Product] gives Hidden for "Channel" and
        /// Visible for "Region".
        /// </summary>
        internal BulkRestrictionSummary.VisibilityState ItemVisibilityFromRestrictionList(List<RestrictionXml.ListItem> defaultRestrictionItemList, string name)
        {
            if (!defaultRestrictionItemList.OrEmpty().Any())
            {
                return BulkRestrictionSummary.VisibilityState.Visible;
            }

            return VisibilityFromBool(defaultRestrictionItemList.Any(d => d.Name == name));
        }

        /// <summary>
        /// Produces a user ID to visibility map for one item. Users with a row are judged by their
        /// parsed restriction. Users without a row get defaultVis only when the flag is set;
        /// otherwise they are left out entirely, so they count as neither visible nor hidden.
        /// </summary>
        private Dictionary<int, BulkRestrictionSummary.VisibilityState> GetUserRestrictionItemVisibilitiesForDatabase(
            Func<RestrictionXml, List<RestrictionXml.ListItem>> getItemsList,
            string itemName,
            Dictionary<int, UserDatabaseWithParsedRestriction> userIDsWithUserDatabases,
            List<int> userIDsWithoutUserDatabases,
            BulkRestrictionSummary.VisibilityState defaultVis,
            bool treatNoAccessAsDefaultAccess)
        {
            // Note: this only applies to users that have a UserDatabase defined
            var visibilityByUserID = userIDsWithUserDatabases.Select(kvp =>
            {
                // Reading Value forces the parse here; the result can be null when neither the
                // user nor the database defines a restriction, which is why the callers' selectors
                // use ?.
                var resultingItemList = getItemsList(kvp.Value.ParsedRestriction.Value);
                var userVis = ItemVisibilityFromRestrictionList(resultingItemList, itemName);
                return (ID: kvp.Key, vis: userVis);
            }).ToDictionary(pair => pair.ID, pair => pair.vis);

            if (treatNoAccessAsDefaultAccess)
            {
                // Users without any restrictions assume default restrictions if applicable
                foreach (var userID in userIDsWithoutUserDatabases)
                {
                    visibilityByUserID[userID] = defaultVis;
                }
            }

            return visibilityByUserID;
        }

        /// <summary>
        /// Returns null when the "DefaultSplit" setting is missing or has an empty value; otherwise
        /// the value is parsed again on every call.
        /// </summary>
        internal RestrictionXml GetDatabaseDefaultRestriction(int databaseID)
        {
            var value = DatabaseSettingsContext.GetByDatabaseAndName(databaseID, "DefaultSplit");
            if (string.IsNullOrEmpty(value?.Value))
            {
                return null;
            }   
            return RestrictionXml.FromXml(value.Value);
        }

        /// <summary>
        /// Returns null when the database does not exist. Otherwise it builds visibility lists for
        /// every metadata item, per-dimension filter groups, access lists and, when names are
        /// supplied, sub database counts.
        /// </summary>
        public BulkRestrictionSummary GetRestrictionSummaryForUsersAndDatabase(List<int> userIDs, int databaseID, IEnumerable<string> subDatabaseNames, bool treatNoAccessAsDefaultAccess)
        {
            Models.Database database = DatabaseRepository.GetByID(databaseID);
            if (database == null)
            {
                return null;
            }

            BulkRestrictionSummary res = new BulkRestrictionSummary
            {
                DatabaseID = databaseID.ToString(),
                DatabaseDisplayName = database.Name,
                CountsIncludeUsersWithoutAccess = treatNoAccessAsDefaultAccess
            };

            // filter by users which have an entry in the UserDatabases table
            var userIDsWithoutUserDatabases = new List<int>();
            var userIDsWithUserDatabases = new Dictionary<int, UserDatabaseWithParsedRestriction>();

            // The default is read once here and handed to GetUserDatabases, so the per-user
            // fallbacks and the default-based calculations below all use the same object.
            var defaultRestriction = GetDatabaseDefaultRestriction(databaseID);
            foreach (var kvp in GetUserDatabases(userIDs, databaseID, defaultRestriction))
            {
                int userID = kvp.Key;
                // A null value means the user has no UserDatabase row for this database.
                if (kvp.Value != null)
                {
                    userIDsWithUserDatabases[userID] = kvp.Value;
                }
                else
                {
                    userIDsWithoutUserDatabases.Add(userID);
                }   
            }

            var databaseMetadata = DatabaseMetadataProvider.GetMetadata(databaseID);
            // The same pattern repeats for streams and measures below. For example, with a default
            // listing Dimensions [Region], user 1 whose own XML lists only [Product], user 2 with
            // no row and the flag set, "Region" is Hidden for user 1 and Visible for user 2,
            // giving VisibleCount 1 and HiddenCount 1.
            res.DimensionVisibilities = databaseMetadata.Dimensions.Select(dim =>
            {
                var defaultVis = ItemVisibilityFromRestrictionList(defaultRestriction?.Dimensions, dim.Name);
                var userVis = GetUserRestrictionItemVisibilitiesForDatabase(restriction => restriction?.Dimensions, dim.Name, userIDsWithUserDatabases, userIDsWithoutUserDatabases, defaultVis, treatNoAccessAsDefaultAccess);
                var visUsers = userVis.Where(kvp => kvp.Value == BulkRestrictionSummary.VisibilityState.Visible).Select(kvp => kvp.Key).ToList();
                var hidUsers = userVis.Where(kvp => kvp.Value == BulkRestrictionSummary.VisibilityState.Hidden).Select(kvp => kvp.Key).ToList();

                return new BulkRestrictionSummary.ItemVisibilitySummary
                {
                    DefaultRestrictionState = ItemVisibilityFromRestrictionList(defaultRestriction?.Dimensions, dim.Name),
                    ItemDisplayName = dim.Name,
                    ItemID = dim.ID.ToString(),
                    ItemType = BulkRestrictionSummary.ItemType.Dimension,
                    VisibleCount = visUsers.Count,
                    HiddenCount = hidUsers.Count,
                    VisibleUserIDs = visUsers,
                    HiddenUserIDs = hidUsers
                };
            }).ToList();
            res.StreamVisibilities = databaseMetadata.Streams.Select(stream =>
            {
                var defaultVis = ItemVisibilityFromRestrictionList(defaultRestriction?.Streams, stream.Name);
                var userVis = GetUserRestrictionItemVisibilitiesForDatabase(restriction => restriction?.Streams, stream.Name, userIDsWithUserDatabases, userIDsWithoutUserDatabases, defaultVis, treatNoAccessAsDefaultAccess);
                var visUsers = userVis.Where(kvp => kvp.Value == BulkRestrictionSummary.VisibilityState.Visible).Select(kvp => kvp.Key).ToList();
                var hidUsers = userVis.Where(kvp => kvp.Value == BulkRestrictionSummary.VisibilityState.Hidden).Select(kvp => kvp.Key).ToList();

                return new BulkRestrictionSummary.ItemVisibilitySummary
                {
                    DefaultRestrictionState = defaultVis,
                    ItemDisplayName = stream.Name,
                    ItemID = stream.ID.ToString(),
                    ItemType = BulkRestrictionSummary.ItemType.Stream,
                    VisibleCount = visUsers.Count,
                    HiddenCount = hidUsers.Count,
                    VisibleUserIDs = visUsers,
                    HiddenUserIDs = hidUsers
                };
            }).ToList();
            res.MeasureVisibilities = databaseMetadata.Measures.Select(measure =>
            {
                var defaultVis = ItemVisibilityFromRestrictionList(defaultRestriction?.Measures, measure.Name);
                var userVis = GetUserRestrictionItemVisibilitiesForDatabase(restriction => restriction?.Measures, measure.Name, userIDsWithUserDatabases, userIDsWithoutUserDatabases, defaultVis, treatNoAccessAsDefaultAccess);
                var visUsers = userVis.Where(kvp => kvp.Value == BulkRestrictionSummary.VisibilityState.Visible).Select(kvp => kvp.Key).ToList();
                var hidUsers = userVis.Where(kvp => kvp.Value == BulkRestrictionSummary.VisibilityState.Hidden).Select(kvp => kvp.Key).ToList();

                return new BulkRestrictionSummary.ItemVisibilitySummary
                {
                    DefaultRestrictionState = defaultVis,
                    ItemDisplayName = measure.Name,
                    ItemID = measure.ID.ToString(),
                    ItemType = BulkRestrictionSummary.ItemType.Measure,
                    VisibleCount = visUsers.Count,
                    HiddenCount = hidUsers.Count,
                    VisibleUserIDs = visUsers,
                    HiddenUserIDs = hidUsers
                };
            }).ToList();
            // Access here means having a UserDatabase row, whatever the flag is; Select(id => id)
            // copies the IDs into a new list.
            res.UserIDsWithAccess = userIDsWithUserDatabases.Keys.Select(id => id).ToList();
            res.UsersWithAccessCount = res.UserIDsWithAccess.Count;
            res.UserIDsWithoutAccess = userIDsWithoutUserDatabases.Select(id => id).ToList();
            res.UsersWithoutAccessCount = res.UserIDsWithoutAccess.Count;

            // Users may have defined criteria on specific dimensions ("Filters" here);
            // users without UserDatabases or without defined criteria will not have
            // a filter defined for that dimension
            var defaultFilterUserIDs = new List<int>();
            // Keyed by the filter's canonical string, so users with identical criteria share one
            // FilterSummary and its UserIDs list.
            var userDimensionFilterSummaries = new Dictionary<string, BulkRestrictionSummary.FilterSummary>();

            foreach (var user in userIDsWithUserDatabases)
            {
                var userID = user.Key;
                var userDatabaseRestriction = user.Value;
                // Users on the default restriction are not expanded here; they are reported
                // through the Default entry built per dimension below.
                if (userDatabaseRestriction.IsRestrictionDefault)
                {
                    defaultFilterUserIDs.Add(userID);
                }
                else
                {
                    // Each split criterion in the user's own restriction becomes one filter, and
                    // the user is added to the group for that filter's canonical form.
                    foreach (var userDimensionFilter in userDatabaseRestriction.ParsedRestriction.Value.DimensionSplitCriteria.Select(RestrictionCriteriaToDimensionFilter))
                    {
                        var key = userDimensionFilter.ToCanonicalString();
                        // The summary for this key is fetched or created and the user appended, so
                        // a user whose restriction contains two criteria with the same canonical
                        // form is listed twice in that group.
                        userDimensionFilterSummaries.GetOrAdd(key, _ => new BulkRestrictionSummary.FilterSummary
                        {
                            Filter = userDimensionFilter,
                            Category = BulkRestrictionSummary.FilterCategory.Normal,
                            UserIDs = new List<int>()
                        }).UserIDs.Add(userID);
                    }
                }
            }

            // Each dimension's set lists a Default entry first (only when the database has a
            // default), then the user filter groups for that dimension with the largest first,
            // then a NullFilter entry holding every remaining user.
            res.Filters = databaseMetadata.Dimensions.Select(dimension =>
            {
                var setRes = new BulkRestrictionSummary.DimensionFilterSet
                {
                    DimensionID = dimension.ID.ToString(),
                    DimensionDisplayName = dimension.Name,
                    DimensionName = dimension.Name,
                    Filters = new List<BulkRestrictionSummary.FilterSummary>()
                };
                // Starts from every user being considered and removes each group's users, so only
                // the leftovers reach NullFilter. For example, with users 1 (default), 2 (own
                // filter on Region) and 3 (own filter on Product), Region gives Default {1}, a
                // filter group {2} and NullFilter {3}.
                var unfilteredUsers = new HashSet<int>(userIDsWithUserDatabases.Keys.Concat(treatNoAccessAsDefaultAccess ? userIDsWithoutUserDatabases : Enumerable.Empty<int>()));

                if (defaultRestriction != null)
                {
                    // If the default has no criterion for this dimension, the Default entry still
                    // lists its users but carries a null Filter.
                    var defaultFilterCrit = defaultRestriction.DimensionSplitCriteria.FirstOrDefault(crit => crit.Dimension == dimension.Name);
                    // Users without a row count as default-restricted only when the flag is set.
                    var defaultRestrictedUsers = defaultFilterUserIDs.Concat(treatNoAccessAsDefaultAccess ? userIDsWithoutUserDatabases : Enumerable.Empty<int>()).ToList();
                    setRes.Filters.Add(new BulkRestrictionSummary.FilterSummary
                    {
                        Category = BulkRestrictionSummary.FilterCategory.Default,
                        Filter = defaultFilterCrit != null ? RestrictionCriteriaToDimensionFilter(defaultFilterCrit) : null,
                        UserIDs = defaultRestrictedUsers
                    });
                    foreach (var userID in defaultRestrictedUsers)
                    {
                        unfilteredUsers.Remove(userID);
                    }
                }

                // Group objects are added as they are, so the same FilterSummary instance is
                // referenced from the dictionary and from this dimension's set.
                foreach (var filter in userDimensionFilterSummaries.Values.Where(fs => fs.Filter.DimensionName == dimension.Name).OrderByDescending(s => s.UserCount))
                {
                    setRes.Filters.Add(filter);
                    foreach (var userID in filter.UserIDs)
                    {
                        unfilteredUsers.Remove(userID);
                    }
                }

                setRes.Filters.Add(new BulkRestrictionSummary.FilterSummary
                {
                    Category = BulkRestrictionSummary.FilterCategory.NullFilter,
                    Filter = null,
                    UserIDs = unfilteredUsers.ToList()
                });

                return setRes;
            }).ToList();

            // Sub database summaries
            var subDatabaseNameList = subDatabaseNames?.ToList();
            // The sub database section is filled in only when at least one name is supplied.
            if (subDatabaseNameList != null && subDatabaseNameList.Count > 0)
            {
                // Counts users with a row per SubDatabaseName, ignoring rows whose name is null.
                var subDatabaseAssignmentCounts = userIDsWithUserDatabases.Values.Select(ud => ud.UserDatabase.SubDatabaseName).Where(name => name != null).GroupBy(name => name).ToDictionary(group => group.Key, group => group.Count());
                res.SubDatabases = new List<BulkRestrictionSummary.SubDatabaseAssignmentSummary>();
                int assignedUsers = 0;
                // Names with no assigned users get a count of 0. Users assigned to a sub database
                // that is not in the list are not added to assignedUsers, so they fall into the
                // null entry.
                foreach (string name in subDatabaseNames)
                {
                    int numAssigned = subDatabaseAssignmentCounts.TryGetValue(name, out int permCount) ? permCount : 0;
                    res.SubDatabases.Add(new BulkRestrictionSummary.SubDatabaseAssignmentSummary { IsNull = false, SubDatabaseName = name, AssignedCount = numAssigned });
                    assignedUsers += numAssigned;
                }

                // NOTE: Users with no UserDatabases will show up
                // as NULL if 'Treat No Access As Default Access' is checked
                res.SubDatabases.Insert(0, new BulkRestrictionSummary.SubDatabaseAssignmentSummary
                {
                    IsNull = true,
                    AssignedCount = userIDsWithUserDatabases.Count + (treatNoAccessAsDefaultAccess ? userIDsWithoutUserDatabases.Count : 0) - assignedUsers
                });
            }

            return res;
        }

        /// <summary>
        /// Condition "AND" (exact case) maps to And and every other value to Or. NotFilter equal to
        /// "true" in any case gives NotEqual, otherwise Equal. Filter is split on ';', so "EU;US"
        /// becomes ["EU", "US"] and a null Filter becomes a single empty string.
        /// </summary>
        internal static BulkRestrictionSummary.DimensionFilter RestrictionCriteriaToDimensionFilter(RestrictionXml.DimensionCriteria crit)
        {
            return new BulkRestrictionSummary.DimensionFilter
            {
                Type = crit.Condition == "AND" ? BulkRestrictionSummary.BooleanMode.And : BulkRestrictionSummary.BooleanMode.Or,
                Conditions = crit.EntityCriteria.Select(ec =>
                    {
                        var condRes = new BulkRestrictionSummary.DimensionFilterCondition();
                        condRes.Property = ec.Property;
                        condRes.Type = ec.NotFilter.ToLower() == "true" ? BulkRestrictionSummary.ComparisonOperator.NotEqual : BulkRestrictionSummary.ComparisonOperator.Equal;
                        condRes.Values = (ec.Filter ?? "").Split(';').ToList();
                        return condRes;
                    })
                    .ToList(),
                DimensionName = crit.Dimension
            };
        }

        /// <summary>
        /// Returns each user's visibility of one named item, plus counts and the default's own
        /// state for that item.
        /// </summary>
        public BulkRestrictionSummary.ItemVisibilityDetails GetRestrictionItemVisibilitiesForUsersAndDatabase(List<IUserModel> users, int databaseID, BulkRestrictionSummary.ItemType itemType, string itemName, bool treatNoAccessAsDefaultAccess)
        {
            // The local function maps the requested item type to the matching list; an
            // unrecognised type throws only when the function is actually called.
            List<RestrictionXml.ListItem> GetItemListForRestriction(RestrictionXml restriction)
            {
                switch (itemType)
                {
                    case BulkRestrictionSummary.ItemType.Stream: return restriction?.Streams;
                    case BulkRestrictionSummary.ItemType.Dimension: return restriction?.Dimensions;
                    case BulkRestrictionSummary.ItemType.Measure: return restriction?.Measures;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(itemType));
                }
            }

            var defaultRestriction = GetDatabaseDefaultRestriction(databaseID);
            var userIDs = users.Select(u => u.ID).ToList();
            // Every user ID is a key in this map because it was built from the same list, so the
            // indexer below cannot miss.
            var userDatabases = GetUserDatabases(userIDs, databaseID, defaultRestriction);

            var databaseMetadata = DatabaseMetadataProvider.GetMetadata(databaseID);
            string itemId = null;

            // get item meta
            if (databaseMetadata != null)
            {
                // itemId stays null when the metadata is missing or no item of that type has the
                // given name.
                switch (itemType)
                {
                    case BulkRestrictionSummary.ItemType.Dimension:
                        itemId = databaseMetadata.Dimensions.FirstOrDefault(i => i.Name == itemName)?.ID.ToString();
                        break;
                    case BulkRestrictionSummary.ItemType.Stream:
                        itemId = databaseMetadata.Streams.FirstOrDefault(i => i.Name == itemName)?.ID.ToString();
                        break;
                    case BulkRestrictionSummary.ItemType.Measure:
                        itemId = databaseMetadata.Measures.FirstOrDefault(i => i.Name == itemName)?.ID.ToString();
                        break;
                }
            }

            var uvs = users.Select(user =>
            {
                var udpr = userDatabases[user.ID];
                // A user is Visible if they have a row and their own or fallback restriction shows
                // the item, or if they have no row, the flag is set and the default shows it. A
                // user with no row and the flag unset is reported as Hidden here, whereas the bulk
                // summary leaves such users out of its counts.
                var visible =
                    udpr != null && ItemVisibilityFromRestrictionList(GetItemListForRestriction(udpr.ParsedRestriction.Value), itemName) == BulkRestrictionSummary.VisibilityState.Visible ||
                    treatNoAccessAsDefaultAccess && udpr == null && ItemVisibilityFromRestrictionList(GetItemListForRestriction(defaultRestriction), itemName) == BulkRestrictionSummary.VisibilityState.Visible;

                return new BulkRestrictionSummary.UserItemVisibility
                {
                    UserDetails = new BulkRestrictionSummary.UserDetails(user, RestrictionSourceForUserDatabase(udpr, treatNoAccessAsDefaultAccess)),
                    Visibility = VisibilityFromBool(visible)
                };
            }).ToList();

            // Counts are taken from the per-user results, so VisibleCount plus HiddenCount always
            // equals the number of users passed in.
            return new BulkRestrictionSummary.ItemVisibilityDetails
            {
                DefaultRestrictionState = ItemVisibilityFromRestrictionList(GetItemListForRestriction(defaultRestriction), itemName),
                UserVisibilities = uvs,
                VisibleCount = uvs.Where(uv => uv.Visibility == BulkRestrictionSummary.VisibilityState.Visible).Count(),
                HiddenCount = uvs.Where(uv => uv.Visibility == BulkRestrictionSummary.VisibilityState.Hidden).Count(),
                ItemDisplayName = itemName,
                ItemID = itemId,
                ItemType = itemType
            };
        }

        /// <summary>
        /// With a row, the source is User or Default depending on whether the row has its own XML;
        /// without one, it is NoAccess, or PresumedDefault when the flag is set.
        /// </summary>
        private BulkRestrictionSummary.RestrictionSource RestrictionSourceForUserDatabase(UserDatabaseWithParsedRestriction udpr, bool treatNoAccessAsDefaultAccess)
        {
            if (udpr != null)
            {
                return !udpr.IsRestrictionDefault
                    ? BulkRestrictionSummary.RestrictionSource.User
                    : BulkRestrictionSummary.RestrictionSource.Default;
            }

            return !treatNoAccessAsDefaultAccess
                ? BulkRestrictionSummary.RestrictionSource.NoAccess
                : BulkRestrictionSummary.RestrictionSource.PresumedDefault;
        }

        /// <summary>
        /// GetUserDatabases is called without a default here, so it reads the default setting
        /// itself.
        /// </summary>
        public List<BulkRestrictionSummary.UserDetails> GetUserRestrictionDetailsForUsersAndDatabase(List<IUserModel> users, int databaseID, bool treatNoAccessAsDefaultAccess)
        {
            var userIDs = users.Select(u => u.ID).ToList();
            var userToUserDatabaseMap = GetUserDatabases(userIDs, databaseID);

            // TryGetValue succeeds for every listed user, because the map has a key for each ID
            // even when its value is null; that null value is what turns into NoAccess or
            // PresumedDefault.
            return users.SelectWhere(user => (hasDatabase: userToUserDatabaseMap.TryGetValue(user.ID, out var resUD),
                    res: new BulkRestrictionSummary.UserDetails(user, RestrictionSourceForUserDatabase(resUD, treatNoAccessAsDefaultAccess))))
                .ToList();
        }

        /// <summary>
        /// Returns the users whose row names the requested sub database. When the requested name is
        /// null, it returns users with no row plus users whose row has a null SubDatabaseName.
        /// </summary>
        public BulkRestrictionSummary.SubDatabaseAssignmentDetails GetAssignmentsForUsersAndSubDatabase(List<IUserModel> users, int databaseID, string subDatabaseName, bool treatNoAccessAsDefaultAccess)
        {
            var res = new BulkRestrictionSummary.SubDatabaseAssignmentDetails();
            var userIDs = users.Select(u => u.ID).ToList();
            var userToUserDatabaseMap = GetUserDatabases(userIDs, databaseID);

            res.SubDatabaseName = subDatabaseName;
            // Membership ignores the flag; it only changes the restriction source label attached
            // to each matching user.
            res.IsNull = subDatabaseName == null;
            res.Users = users.SelectWhere(user =>
                {
                    var resUD = userToUserDatabaseMap[user.ID];
                    var isMatch = (resUD != null && resUD.UserDatabase.SubDatabaseName == subDatabaseName)
                        || (resUD == null && res.IsNull);
                    return (hasDatabase: isMatch,
                        res: isMatch ? new BulkRestrictionSummary.UserDetails(user, RestrictionSourceForUserDatabase(resUD, treatNoAccessAsDefaultAccess)) : null);
                })
                .ToList();
            // The count is taken from the matched users list, so it always agrees with Users.
            res.AssignedCount = res.Users.Count;
            return res;
        }
    }
}
