/*
 * Builds Filter trees that limit grid queries to the rows a CRM user may see or edit, plus a few
 * small GridRequest factories. The base restriction ORs an owner-equals-user test with filters
 * deserialized from the user's CRMRestriction JSON. Account and lead reuse it unchanged. Contact
 * and activity embed copies of it after rewriting owner columns to the aliases those entities join
 * through (accountowner., leadowner., contactowner., contactaccountowner.). Each builder then
 * replaces %%...%% placeholders with the user's ID, group, team or territory before calling
 * CollapseGroupedFilters, and NewGridRequestFromGridRequestAndRestrictionFilter can AND the result
 * into a caller's request.
 */
using Newtonsoft.Json;
using Dorlavex.CRM.Models;
using Shared.Extensions;
using Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.CRM.Helpers
{
    public static class GridRequestFilterUtilities
    {
        /// <summary>
        /// This is placeheld used to identify/match the current user's ID as it can be used as an owner_id but also as just as an id in some grids
        /// </summary>
        private const string USER_ID_WILDCARD = "%%user.id%%";

        /// <summary>
        /// Use when we want our standard start-end up cross overlap query
        /// </summary>
        public static Filter GetAllOverDateRangeFilter(DateTime start, DateTime end)
        {
            // Matches ranged records that overlap [start, end] and dated records that fall inside
            // it. Example with start 10 and end 20: a record spanning 5 to 12 passes because 5 <=
            // 20 and 12 >= 10. One spanning 21 to 30 fails since 21 > 20, and a single-date record
            // at 15 passes through the Between branch.
            return new Filter
            {
                Grouping = "Or",
                GroupedFilters = new List<Filter> {
                    new Filter
                    {
                        Grouping = "And",
                        GroupedFilters = new List<Filter> {
                            new Filter {
                                Column = "start",
                                Type = "LessThanOrEqualTo",
                                Value1 = end
                            },
                            new Filter {
                                Column = "end",
                                Type = "GreaterThanOrEqualTo",
                                Value1 = start
                            }
                        }
                    },
                    new Filter {
                        Column = "date",
                        Type = "Between",
                        Value1 = start,
                        Value2 = end
                    }
                }
            };
        }

        /// <summary>
        /// Use when querying against Account
        /// </summary>
        public static Filter GetUserRestrictionAsAccountFilter(CRMUser user, bool onlyEditable)
        {
            return GetUserRestrictionAsBaseFilter(user, onlyEditable);
        }

        /// <summary>
        /// Use when querying against Activity
        /// </summary>
        public static Filter GetUserRestrictionAsActivityFilter(CRMUser user, bool onlyEditable)
        {
            // Tree shape: Or(owner is user, And(Or(campaign owner is user, entity restrictions
            // appended below), contactid not null)). Activities owned by the user pass alone,
            // while every other route also needs a related contact.
            var filter = new Filter
            {
                Grouping = "Or"
            };

            // Handle restrictions on activity
            filter.GroupedFilters = new List<Filter>
            {
                NewUserIsOwnerFilter(), // User owns it and it is editable
                new Filter
                {
                    Grouping= "And",
                    GroupedFilters = new List<Filter>
                    {
                        new Filter
                        {
                            Grouping = "Or",
                            GroupedFilters = new List<Filter>
                            {
                                new Filter {
                                    Column = "CAMPAIGN.OWNERID",
                                    Type = "Equals",
                                    Value1 = USER_ID_WILDCARD// User owns the campaign
                                }
                            }
                        },
                        new Filter {
                            Column = "contactid",
                            Type = "NotEquals",
                            Value1 = null // Must also be related to a contact
                        }
                    }
                }
            };

            // Reaches the inner Or list by position, so these indexes depend on the exact literal
            // layout above. Reordering the Or's or the And's children would attach the entity
            // restrictions to the wrong node.
            var existingGroupedFilters = filter.GroupedFilters[1].GroupedFilters[0].GroupedFilters;

            // Handle restrictions on account where related to an activity

            // Editable rules
            var account = GetUserRestrictionAsAccountFilter(user, true);
            // The account restriction is written against Account columns, so owner columns are
            // moved to the accountowner. alias before it joins the Activity tree. Lead and contact
            // rules below get the same treatment with their own aliases.
            account.DoRecursive(AccountFilterToActivityFilter);
            existingGroupedFilters.Add(account);

            // Handle restrictions on lead where related to an activity

            // Editable rules
            var lead = GetUserRestrictionAsLeadFilter(user, true);
            lead.DoRecursive(LeadFilterToActivityFilter);
            existingGroupedFilters.Add(lead);

            // Handle restrictions on contact where related to an activity

            // Editable rules
            var contact = GetUserRestrictionAsContactFilter(user, true);
            // The contact filter already holds account rules rewritten to accountowner. by
            // GetUserRestrictionAsContactFilter. ContactFilterToActivityFilter moves those on to
            // contactaccountowner., and owner. becomes contactowner..
            contact.DoRecursive(ContactFilterToActivityFilter);
            existingGroupedFilters.Add(contact);

            // Read-only rules are added beside the editable ones, not in place of them, so a false
            // onlyEditable only widens the set.
            if (!onlyEditable)
            {
                // Read only rules

                var accountView = GetUserRestrictionAsAccountFilter(user, false);
                accountView.DoRecursive(AccountFilterToActivityFilter);
                existingGroupedFilters.Add(accountView);

                var leadView = GetUserRestrictionAsLeadFilter(user, false);
                leadView.DoRecursive(LeadFilterToActivityFilter);
                existingGroupedFilters.Add(leadView);

                var contactView = GetUserRestrictionAsContactFilter(user, false);
                contactView.DoRecursive(ContactFilterToActivityFilter);
                existingGroupedFilters.Add(contactView);
            }

            // The nested builders already replaced their own placeholders, but this pass is still
            // needed for the owner test and CAMPAIGN.OWNERID test created here, which carry
            // USER_ID_WILDCARD. ValidateFilterType is not run at this level because the contactid
            // test uses NotEquals, which it would reject.
            filter.DoRecursive(myFilter => ReplacePlaceholders(user, myFilter));

            filter.CollapseGroupedFilters();

            return filter;
        }

        /// <summary>
        /// All other entities use extension of this query to deal with aliasing to make Activity queriable
        /// </summary>
        public static Filter GetUserRestrictionAsBaseFilter(CRMUser user, bool onlyEditable)
        {
            var filter = new Filter
            {
                Grouping = "Or",
                GroupedFilters = new List<Filter> {
                    NewUserIsOwnerFilter() // User owns it and it is editable
                }
            };

            var rawCRMRestrictionJson = user.CRMRestriction;

            // A null, empty or whitespace CRMRestriction leaves only the ownership test, so the
            // user reaches just the records they own.
            if (!string.IsNullOrWhiteSpace(rawCRMRestrictionJson))
            {
                var crmRestriction = JsonConvert.DeserializeObject<CRMRestriction>(rawCRMRestrictionJson);

                // ViewAndEdit and View are whole Filter subtrees from the JSON, ORed beside
                // ownership. View joins only when read-only access is asked for.
                if (crmRestriction.ViewAndEdit != null)
                {
                    filter.GroupedFilters.Add(crmRestriction.ViewAndEdit);
                }

                if (!onlyEditable && crmRestriction.View != null)
                {
                    filter.GroupedFilters.Add(crmRestriction.View);
                }
            }

            // Validation has to run before placeholder replacement, because ReplacePlaceholders
            // can set Type to "None", which ValidateFilterType would reject with
            // NotSupportedException.
            filter.DoRecursive(ValidateFilterType);
            filter.DoRecursive(myFilter => ReplacePlaceholders(user, myFilter));

            filter.CollapseGroupedFilters();

            return filter;
        }

        /// <summary>
        /// Use when querying against Contact
        /// </summary>
        public static Filter GetUserRestrictionAsContactFilter(CRMUser user, bool onlyEditable)
        {
            var filter = new Filter
            {
                Grouping = "Or",
                GroupedFilters = new List<Filter> {
                    NewUserIsOwnerFilter() // User owns it and it is editable
                }
            };

            // User is restricted as a account edit user
            var accountEdit = GetUserRestrictionAsAccountFilter(user, true);
            // Account rules are aliased onto the contact's account owner, so a contact passes when
            // its account passes the user's restrictions. Editable account rules always apply;
            // view rules apply only when onlyEditable is false.
            accountEdit.DoRecursive(AccountFilterToContactFilter);
            filter.GroupedFilters.Add(accountEdit);

            if (!onlyEditable)
            {
                var accountView = GetUserRestrictionAsAccountFilter(user, false);
                accountView.DoRecursive(AccountFilterToContactFilter);
                filter.GroupedFilters.Add(accountView);
            }

            filter.DoRecursive(myFilter => ReplacePlaceholders(user, myFilter));

            filter.CollapseGroupedFilters();

            return filter;
        }

        /// <summary>
        /// Use when querying against Lead
        /// </summary>
        public static Filter GetUserRestrictionAsLeadFilter(CRMUser user, bool onlyEditable)
        {
            return GetUserRestrictionAsBaseFilter(user, onlyEditable);
        }

        /// <summary>
        /// Selects just the owner.id column, de-duplicated and without null owners, so once a
        /// restriction is combined in the result is the set of distinct owner IDs the query can
        /// reach.
        /// </summary>
        public static GridRequest NewGridRequestForAccessibleOwnerIDs()
        {
            return new GridRequest
            {
                Columns = new List<string>
                {
                    "owner.id"
                },
                Filter = new Filter
                {
                    Column = "owner.id",
                    Type = "NotEquals",
                    Value1 = null
                },
                Distinct = true
            };
        }

        /// <summary>
        /// The copy keeps the caller's settings through CopyProperties. Only Filter changes: it
        /// becomes the restriction alone when there was no filter, otherwise And(original,
        /// restriction), so the caller's criteria can only narrow what the restriction allows.
        /// </summary>
        public static GridRequest NewGridRequestFromGridRequestAndRestrictionFilter(GridRequest gridRequest, Filter restrictionFilter)
        {
            var newGridRequest = new GridRequest();

            newGridRequest.CopyProperties(gridRequest);

            var originalFilter = gridRequest.Filter;

            if (originalFilter == null)
            {
                newGridRequest.Filter = restrictionFilter;
            }
            else
            {
                newGridRequest.Filter = new Filter
                {
                    Grouping = "And",
                    GroupedFilters = new List<Filter>
                    {
                        originalFilter,
                        restrictionFilter
                    }
                };
            }

            newGridRequest.Filter.CollapseGroupedFilters();

            return newGridRequest;
        }

        /// <summary>
        /// Matches the record only when its ID equals id and IsEditable is true. Only the ID column
        /// is returned, so a non-empty result just signals an editable match.
        /// </summary>
        public static GridRequest NewGridRequestWithIDEqualsAndIsEditableFilter(int id)
        {
            return new GridRequest()
            {
                Columns = new List<string> { "ID" },
                Filter = new Filter() {
                    Grouping = "And",
                    GroupedFilters = new List<Filter>
                    {
                        new Filter
                        {
                            Column = "ID",
                            Type = "Equals",
                            Value1 = id
                        },
                        new Filter
                        {
                            Column = "IsEditable",
                            Type = "Equals",
                            Value1 = true
                        }
                    }
                }
            };
        }

        public static GridRequest NewGridRequestWithIDEqualsFilter(int id)
        {
            return new GridRequest()
            {
                Columns = new List<string> { "ID" },
                Filter = new Filter
                {
                    Column = "ID",
                    Type = "Equals",
                    Value1 = id
                }
            };
        }

        /// <summary>
        /// Value1 holds the placeholder, not a real ID. It becomes the user's ID only when
        /// ReplacePlaceholders runs over the filter.
        /// </summary>
        public static Filter NewUserIsOwnerFilter()
        {
            return new Filter
            {
                Column = "owner.id",
                Type = "Equals",
                Value1 = USER_ID_WILDCARD
            };
        }

        /// <summary>
        /// Rewrites one filter node in place. Value1 and each Values entry are looked up
        /// case-insensitively against placeholder keys. Single-value placeholders take the user's
        /// ID, group, team or territory, and the .semicolon variants expand into one entry per
        /// segment. Values that are not placeholders stay as they are in Value1 but become strings
        /// in Values.
        /// </summary>
        public static void ReplacePlaceholders(CRMUser user, Filter filter)
        {
            // Null becomes an empty list, and empty or whitespace-only segments are dropped.
            // Segments are not trimmed: "North; ;South; West" yields "North", "South" and " West".
            List<string> SplitBySemicolon(string value)
            {
                return (value ?? string.Empty).Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries).Where(s => !string.IsNullOrWhiteSpace(s)).ToList();
            }

            // Group, Team or Territory may be null, and the dictionary keeps null values.
            // IsInvalidSubstitution and the Values pass treat null as blank.
            var placeholdersToActualValues = new Dictionary<string, string>
            {
                { "%%userid%%",    user.ID.ToString() },
                { USER_ID_WILDCARD, user.ID.ToString() }, // User ID can either be owner_id where the user is assigned or just ID where they are an application user
                { "%%user.group%%", user.Group },
                { "%%user.team%%", user.Team },
                { "%%user.territory%%", user.Territory }
            };

            var semicolonPlaceholdersToActualValues = new Dictionary<string, List<string>>
            {
                { "%%user.group.semicolon%%", SplitBySemicolon(user.Group) },
                { "%%user.team.semicolon%%", SplitBySemicolon(user.Team) },
                { "%%user.territory.semicolon%%", SplitBySemicolon(user.Territory) }
            };

            // Value1 is checked for null first because the lookup calls ToString on it. Example:
            // an Equals filter with Value1 "%%USER.TEAM%%" and a blank Team lower-cases to the key
            // and gets a blank replacement, so the node turns into a None filter. With In instead,
            // Value1 just becomes the blank value.
            if (filter.Value1 != null && TryGetPlaceholdersReplacement(filter.Value1, out var newValue))
            {
                if (IsInvalidSubstitution(newValue))
                {
                    filter.Clear(); // Remove the placeholder value
                    filter.Type = "None"; // Tell it to not return anything
                    return;
                }

                filter.Value1 = newValue;
            }

            // Semicolon lists are expanded before single placeholders are replaced, and that
            // expansion turns every entry into a string. For a user whose Team is null, Values
            // holding only %%user.team.semicolon%% ends up as an empty list.
            if (filter.Values != null)
            {
                RemoveUnsupportedPlaceholders();
                ReplaceOrRemovePlaceholders();
            }

            bool IsInvalidSubstitution(string substitutedValue)
            {
                // Invalid scenario if filter type is Equals and newValue is empty
                // Empty string placed inside a collection is OK as the removal of placeholders above is sufficient
                return string.Equals(filter.Type, "Equals", StringComparison.InvariantCultureIgnoreCase) && string.IsNullOrWhiteSpace(substitutedValue);
            }

            bool TryGetPlaceholdersReplacement(object value, out string replacement)
            {
                // Keys are all lower-case, so lowering the value makes the match case-insensitive.
                // The replacement keeps the user's own casing.
                return placeholdersToActualValues.TryGetValue(value.ToString().ToLowerInvariant(), out replacement);
            }

            bool TryGetSemicolonPlaceholdersReplacement(object value, out List<string> newValues)
            {
                return semicolonPlaceholdersToActualValues.TryGetValue(value.ToString().ToLowerInvariant(), out newValues);
            }

            void ReplaceOrRemovePlaceholders()
            {
                // Blank replacements are written first and then removed by index. Example: Values
                // [A, %%user.group%%, %%user.team%%] with Group and Team blank collects [1, 2],
                // reversed to [2, 1]. Removing 2 then 1 leaves [A].
                var indexesForReplacementToRemove = new List<int>();

                for (int i = 0; i < filter.Values.Count; i++)
                {
                    if (TryGetPlaceholdersReplacement(filter.Values[i], out var newValueFromPlaceholders))
                    {
                        // Invalid to have blank in the values collection
                        if (string.IsNullOrWhiteSpace(newValueFromPlaceholders))
                        {
                            indexesForReplacementToRemove.Add(i);
                        }

                        filter.Values[i] = newValueFromPlaceholders;
                    }
                }

                // Remove from the end so the remaining indexes stay valid
                indexesForReplacementToRemove.Reverse();

                for (var i = 0; i < indexesForReplacementToRemove.Count; i++)
                {
                    filter.Values.RemoveAt(indexesForReplacementToRemove[i]);
                }
            }

            void RemoveUnsupportedPlaceholders()
            {
                var newValues = new List<object>();

                foreach (var value in filter.Values)
                {
                    if (TryGetSemicolonPlaceholdersReplacement(value.ToString(), out var placeholderValues))
                    {
                        newValues.AddRange(placeholderValues);
                    }
                    else 
                    {
                        newValues.Add(value.ToString());
                    }
                }

                filter.Values = newValues;
            }
        }

        /// <summary>
        /// Runs on the nodes of an Account restriction. "ownerid" is aliased to owner.id first so
        /// that the prefix rewrite also catches it: "OwnerID" becomes "owner.id" and then
        /// "accountowner.id". The rewritten column is lower-cased as a whole.
        /// </summary>
        private static void AccountFilterToActivityFilter(Filter filter)
        {
            OwnerIDToOwner_ID(filter);

            if (filter.Column?.StartsWith("owner.", StringComparison.InvariantCultureIgnoreCase) ?? false)
            {
                filter.Column = filter.Column.ToLowerInvariant().Replace("owner.", "accountowner.");
            }
        }

        /// <summary>
        /// Same mapping as the Activity version: account owner columns reach a contact through the
        /// accountowner. alias.
        /// </summary>
        private static void AccountFilterToContactFilter(Filter filter)
        {
            OwnerIDToOwner_ID(filter);

            if (filter.Column?.StartsWith("owner.", StringComparison.InvariantCultureIgnoreCase) ?? false)
            {
                filter.Column = filter.Column.ToLowerInvariant().Replace("owner.", "accountowner.");
            }
        }

        /// <summary>
        /// The two checks are ordered so a column changes at most once. "owner.id" becomes
        /// "contactowner.id", which does not start with "accountowner.". An "accountowner.team"
        /// coming from the contact's account rules becomes "contactaccountowner.team".
        /// </summary>
        private static void ContactFilterToActivityFilter(Filter filter)
        {
            OwnerIDToOwner_ID(filter);

            if (filter.Column?.StartsWith("owner.", StringComparison.InvariantCultureIgnoreCase) ?? false)
            {
                filter.Column = filter.Column.ToLowerInvariant().Replace("owner.", "contactowner.");
            }

            if (filter.Column?.StartsWith("accountowner.", StringComparison.InvariantCultureIgnoreCase) ?? false)
            {
                filter.Column = filter.Column.ToLowerInvariant().Replace("accountowner.", "contactaccountowner.");
            }
        }

        /// <summary>
        /// Lead owner columns move to the leadowner. alias, so "Owner.Territory" becomes
        /// "leadowner.territory".
        /// </summary>
        private static void LeadFilterToActivityFilter(Filter filter)
        {
            OwnerIDToOwner_ID(filter);

            if (filter.Column?.StartsWith("owner.", StringComparison.InvariantCultureIgnoreCase) ?? false)
            {
                filter.Column = filter.Column.ToLowerInvariant().Replace("owner.", "leadowner.");
            }
        }

        /// <summary>
        /// Only an exact, case-insensitive "ownerid" is aliased; other spellings such as "owner_id"
        /// pass through unchanged.
        /// </summary>
        private static void OwnerIDToOwner_ID(Filter filter)
        {
            // Alias some calcolumns to the equivalent relationship one
            if (filter.Column?.Equals("ownerid", StringComparison.InvariantCultureIgnoreCase) ?? false)
            {
                filter.Column = "owner.id";
            }
        }

        /// <summary>
        /// Restriction nodes may use All, Equals or In in any casing, or no type at all, as on
        /// grouping nodes. Anything else, including NotEquals or None, throws and stops the whole
        /// restriction build.
        /// </summary>
        private static void ValidateFilterType(Filter filter)
        {
            if (!string.IsNullOrWhiteSpace(filter.Type) && !new[] { "All", "Equals", "In" }.Contains(filter.Type, StringComparison.InvariantCultureIgnoreCase))
            {
                throw new NotSupportedException("User restrictions only support ALL, IN and EQUALS.");
            }
        }
    }
}
