using Dorlavex.CRM;
using Dorlavex.CRM.Helpers;
using Dorlavex.CRM.Models;
using Shared.Helpers;
using System;
using System.Collections.Generic;

namespace Dorlavex.Models.CRM
{
    /// <summary>
    /// Helpers the CRM emails and notifications share: the grid requests that read a user's
    /// activities, an activity's parent and the links into the CRM area.
    /// </summary>
    public static class CRMUtilities
    {
        /// <summary>
        /// The account, contact or lead an activity belongs to, read without the current user's
        /// access checks (notifications go to users other than the one who made the change).
        /// </summary>
        public static BaseContact GetActivityParent(int parentID, CRMContext crm)
        {
            var contactType = crm.EFContactHelper.GetContactType(parentID);

            switch (contactType)
            {
                case "Account":
                    return crm.Accounts.GetByID(parentID, false, true);

                case "Contact":
                    return crm.Contacts.GetByID(parentID, false, true);

                case "Lead":
                    return crm.Leads.GetByID(parentID, false, true);

                default:
                    throw new Exception("Unknown contact type: " + contactType + ".");
            }
        }

        /// <summary>
        /// The CRM area page of an entity, relative to the application URL, e.g.
        /// "CRM/Activity/Index/12".
        /// </summary>
        public static string GenerateRelativeUriForEntity(string entityType, int id)
        {
            return $"CRM/{entityType}/Index/{id}";
        }

        /// <summary>
        /// The IDs of the activities that fall in the UTC range (a start-end span overlapping it,
        /// or a date inside it), oldest first; only those the user owns when onlyOwnedByUser.
        /// </summary>
        public static GridRequest NewActivitiesGridRequestForUserAndDateRange(CRMUser user, DateTime startUtc, DateTime endUtc, bool onlyOwnedByUser)
        {
            var filter = GridRequestFilterUtilities.GetAllOverDateRangeFilter(AsUtc(startUtc), AsUtc(endUtc));

            if (onlyOwnedByUser)
            {
                filter = new Filter
                {
                    Grouping = "And",
                    GroupedFilters = new List<Filter> { filter, NewOwnerFilter(user) }
                };
            }

            return new GridRequest
            {
                Columns = new List<string> { "ID" },
                Filter = filter,
                SortColumn = "date"
            };
        }

        /// <summary>
        /// The IDs of the user's unresolved activities dated before now, at most take of them,
        /// oldest first. Activities dated before the threshold (when one is set) are never overdue.
        /// </summary>
        public static GridRequest NewGridRequestForOverdueActivities(CRMUser user, DateTime? overdueDateThreshold, int take)
        {
            var filters = new List<Filter>
            {
                NewOwnerFilter(user),
                new Filter
                {
                    Column = "date",
                    Type = "LessThan",
                    Value1 = DateTime.UtcNow
                },
                new Filter
                {
                    Grouping = "Or",
                    GroupedFilters = new List<Filter>
                    {
                        new Filter { Column = "statusid", Type = "Equals", Value1 = null },
                        new Filter { Column = "status.isresolved", Type = "Equals", Value1 = false }
                    }
                }
            };

            if (overdueDateThreshold.HasValue)
            {
                filters.Add(new Filter
                {
                    Column = "date",
                    Type = "GreaterThanOrEqualTo",
                    Value1 = AsUtc(overdueDateThreshold.Value)
                });
            }

            return new GridRequest
            {
                Columns = new List<string> { "ID" },
                Filter = new Filter { Grouping = "And", GroupedFilters = filters },
                SortColumn = "date",
                Take = take
            };
        }

        private static Filter NewOwnerFilter(CRMUser user)
        {
            return new Filter
            {
                Column = "owner.id",
                Type = "Equals",
                Value1 = user.ID
            };
        }

        /// <summary>
        /// Activity dates are stored in UTC; a date without a kind is taken as UTC, not as server
        /// local time.
        /// </summary>
        private static DateTime AsUtc(DateTime dateTime)
        {
            return dateTime.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(dateTime, DateTimeKind.Utc) : dateTime.ToUniversalTime();
        }
    }
}
