/*
 * Applies restriction changes to users' per-database records and clears external links from the
 * dashboards and favourites those users own on the affected databases. Both public methods fetch
 * one row per user and database through the restriction query and look up the change for that
 * row's database. They then write the new values through the audit context and gather the owner's
 * linked dashboards and favourites into sets. Links are removed only after every row is processed,
 * once per set, and only when that set holds anything. OverwriteRestrictions replaces the
 * restriction text outright, while ApplyRestrictionChanges edits the existing restriction item by
 * item.
 */
using Dorlavex.Database;
using Dorlavex.Database.Metadata;
using Dorlavex.Identity;
using Dorlavex.Master.Caches;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Converters;
using Dorlavex.Master.Extensions.RestrictionChanges;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Users.Restrictions;
using Dorlavex.Master.Queryables;
using Dorlavex.Master.Repositories;
using Dorlavex.QueryModels;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Linq.Expressions;

namespace Dorlavex.Master.Contexts
{
    public class RestrictionChangeContext : IRestrictionChangeContext
    {
        public RestrictionChangeContext(
            IUserRestrictionQuery restrictionQuery,
            ILogAuditContext auditContext,
            IDatabaseMetadataCache metadataCache,
            IRestrictionXmlJsonConverter restrictionXmlConverter,
            IFavouriteContext favourites,
            IDashboardRepository dashboards,
            IDashboardContextWithoutAuth dashboardsWithoutAuth,
            IExpressionCache expressionCache)
        {
            UserRestrictionQuery = restrictionQuery;
            AuditLog = auditContext;
            MetadataCache = metadataCache;
            RestrictionXmlConverter = restrictionXmlConverter;
            Favourites = favourites;
            Dashboards = dashboards;
            DashboardsWithoutAuth = dashboardsWithoutAuth;
            ExpressionCache = expressionCache;
        }

        private IUserRestrictionQuery UserRestrictionQuery { get; }
        private ILogAuditContext AuditLog { get; }
        private IDatabaseMetadataCache MetadataCache { get; }
        private IRestrictionXmlJsonConverter RestrictionXmlConverter { get; }
        private IFavouriteContext Favourites { get; }
        private IDashboardRepository Dashboards { get; }
        private IDashboardContextWithoutAuth DashboardsWithoutAuth { get; }
        private IExpressionCache ExpressionCache { get; }

        public void OverwriteRestrictions(ImmutableList<UserId> userIds, ImmutableDictionary<DatabaseId, string> restrictions)
        {
            // The local function keeps the pipeline lazy, so rows are consumed as the loop runs.
            // The dictionary indexer throws KeyNotFoundException if a returned row's database is
            // not among the keys.
            IEnumerable<(IUserRestrictionQuery.Row view, string change)> Query()
                => UserRestrictionQuery
                    .ConsumeByUsersAndDatabases(userIds, restrictions.Keys)
                    .Select(view => (view, restrictions[DatabaseId.From(view.DatabaseId)]));

            // These are sets, so a dashboard or favourite reached through several rows is held
            // once, if it compares equal.
            var dashboardsWithLinksToAdd = new HashSet<Dashboard>();
            var favouritesWithLinksToAdd = new HashSet<Favourite>();

            foreach (var (row, change) in Query())
            {
                IUserDatabaseModel userDatabase = row.UserDatabase;
                // A null result from Convert is carried through, so both audited columns below
                // receive null.
                var restrictionXml = RestrictionXmlConverter.Convert(change);
                // A blank or whitespace sub-database name is stored as null. For example, a value
                // of two spaces is audited as no sub-database rather than as the spaces.
                if (restrictionXml != null && string.IsNullOrWhiteSpace(restrictionXml.SubDatabase))
                {
                    restrictionXml.SubDatabase = null;
                }
                // The property is passed as an expression, together with the new value and the
                // database and user display names for the audit context.
                AuditLog.Update(() => userDatabase.SubDatabaseName, restrictionXml?.SubDatabase, row.DatabaseDisplayName, row.UserName, null);
                AuditLog.Update(() => userDatabase.RestrictionXml, restrictionXml?.ToString(false), row.DatabaseDisplayName, row.UserName, null);

                // Links are gathered per row but removed only after the loop, so each set is
                // handed over in a single call.
                dashboardsWithLinksToAdd.AddMany(Dashboards.GetDashboardsWithExternalLinksForOwnerAndDatabase(UserId.From(row.UserId), row.DatabaseId));
                favouritesWithLinksToAdd.AddMany(Favourites.GetFavouritesWithExternalLinksForOwnerAndDatabase(UserId.From(row.UserId), row.DatabaseId));
            }

            if (dashboardsWithLinksToAdd.Any())
            {
                DashboardsWithoutAuth.RemoveExternalLinks(dashboardsWithLinksToAdd);
            }

            if (favouritesWithLinksToAdd.Any())
            {
                Favourites.WithoutAuth_RemoveExternalLinks(favouritesWithLinksToAdd);
            }
        }

        public void ApplyRestrictionChanges(ImmutableList<UserId> userIds, ImmutableDictionary<DatabaseId, RestrictionChange> changes)
        {
            // Each row is paired with its change and with the metadata view for its database name,
            // which is used below to resolve item IDs to names.
            IEnumerable<(IUserRestrictionQuery.Row, RestrictionChange, DatabaseMetadataView)> Query()
                => UserRestrictionQuery
                    .ConsumeByUsersAndDatabases(userIds, changes.Keys)
                    .Select(view => (view, changes[DatabaseId.From(view.DatabaseId)], MetadataCache.GetOrGenerateView(view.DatabaseName)));

            var dashboardsWithLinksToAdd = new HashSet<Dashboard>();
            var favouritesWithLinksToAdd = new HashSet<Favourite>();

            foreach (var (row, change, meta) in Query())
            {
                // This helper is shared by dimensions, measures and streams, and the expression
                // picks which list on the restriction XML is edited. A null list is first replaced
                // by a new empty one so the edits have a list to work on.
                void ApplyVisibilityChange(VisibilityState state,
                    Expression<Func<List<RestrictionXml.ListItem>>> itemPropertyExpression, IEnumerable<string> fullSet, string name)
                {
                    var item = ExpressionCache.GetProperty(itemPropertyExpression);
                    var items = item.Get() ?? item.Set(new List<RestrictionXml.ListItem>());

                    bool MatchingItem(RestrictionXml.ListItem i) => i.Name == name;

                    switch (state)
                    {
                        case VisibilityState.Visible:
                            // Making an item visible goes through AddOrReplace with a
                            // name-matching predicate, so an entry already carrying that name is
                            // replaced rather than duplicated.
                            items.AddOrReplace(new RestrictionXml.ListItem { Name = name }, MatchingItem);
                            break;
                        case VisibilityState.Hidden:
                            // To rebuild the list of hidden items when going from public to hidden, we have to fill it with all items
                            if (items.Count <= 0)
                            {
                                // For example, with dimensions A, B and C and an empty list,
                                // hiding B first fills the list with A, B and C and then removes
                                // B, leaving A and C.
                                items.AddRange(fullSet.Select(s => new RestrictionXml.ListItem { Name = s }));
                            }
                            items.RemoveAll(MatchingItem);
                            break;
                        default:
                            // Any enum value other than Visible or Hidden is rejected.
                            throw new ArgumentOutOfRangeException(nameof(state));
                    }
                }

                // Items whose ID is absent from the metadata view are skipped silently. For known
                // items, the change is applied inside the UserSetSelection match, passing the full
                // set of names for that item kind.
                void UpdateVisibility(ItemVisibilityChange itemChange, RestrictionXml xml)
                {
                    itemChange.Match(
                        dimension =>
                        {
                            if (meta.DimensionsById.TryGetValue(dimension.ItemId.Value, out var dimensionMeta))
                            {
                                dimension.UserSetSelection.Match(all =>
                                {
                                    ApplyVisibilityChange(dimension.Visibility, () => xml.Dimensions, meta.DimensionsById.Values.Select(d => d.Name), dimensionMeta.Name);
                                });
                            }
                        },
                        measure =>
                        {
                            if (meta.MeasuresById.TryGetValue(measure.ItemId.Value, out var measureMeta))
                            {
                                measure.UserSetSelection.Match(all =>
                                {
                                    ApplyVisibilityChange(measure.Visibility, () => xml.Measures, meta.MeasuresById.Values.Select(m => m.Name), measureMeta.Name);
                                });
                            }
                        },
                        stream =>
                        {
                            if (meta.StreamsById.TryGetValue(stream.ItemId.Value, out var streamMeta))
                            {
                                stream.UserSetSelection.Match(all =>
                                {
                                    ApplyVisibilityChange(stream.Visibility, () => xml.Streams, meta.StreamsById.Values.Select(s => s.Name), streamMeta.Name);
                                });
                            }
                        }
                    );
                }

                // Setting a filter converts it into criteria for the dimension and replaces any
                // criteria already held for that dimension name, while clearing removes them.
                // Unknown dimension IDs are ignored in both cases.
                void UpdateFilter(FilterChange filterChange, RestrictionXml xml)
                {
                    filterChange.Match(
                        set =>
                        {
                            if (meta.DimensionsById.TryGetValue(set.DimensionId.Value, out var dimensionMeta))
                            {
                                var criteria = set.Filter.ToDimensionCriteria(dimensionMeta);
                                xml.DimensionSplitCriteria.AddOrReplace(criteria, c => c.Dimension == dimensionMeta.Name);
                            }
                        },
                        clear =>
                        {
                            if (meta.DimensionsById.TryGetValue(clear.DimensionId.Value, out var dimensionMeta))
                            {
                                xml.DimensionSplitCriteria.RemoveAll(s => s.Dimension == dimensionMeta.Name);
                            }
                        }
                    );
                }

                void UpdateUserDatabaseRestrictionXmlColumn(RestrictionXml restrictionXml)
                {
                    // A delete calls this with null, so the column receives null; otherwise it
                    // receives the serialized restriction.
                    AuditLog.Update(() => row.UserDatabase.RestrictionXml, restrictionXml?.ToString(), row.DatabaseDisplayName, row.UserName, null);
                }

                // This runs for every row, whether the change was an update or a delete.
                void UpdateDashboardsAndFavourites()
                {
                    dashboardsWithLinksToAdd.AddMany(Dashboards.GetDashboardsWithExternalLinksForOwnerAndDatabase(UserId.From(row.UserId), row.DatabaseId));
                    favouritesWithLinksToAdd.AddMany(Favourites.GetFavouritesWithExternalLinksForOwnerAndDatabase(UserId.From(row.UserId), row.DatabaseId));
                }

                IUserDatabaseModel userDatabase = row.UserDatabase;

                change.Match(
                    update =>
                    {
                        // Sub-database assignments are written before the restriction XML is
                        // parsed and do not depend on it.
                        void UpdateSub(SubDatabaseAssignmentChange sub)
                        {
                            sub.Selection.Match(all =>
                            {
                                AuditLog.Update(() => userDatabase.SubDatabaseName, sub.SubDatabaseName.Value, row.DatabaseDisplayName, row.UserName, null);
                            });
                        }

                        update.SubDatabaseAssignmentChanges.ForEach(UpdateSub);

                        // The stored restriction is parsed first. If that yields null, the
                        // visibility and filter changes are skipped and the column is left
                        // unwritten for this row.
                        var restrictionXml = RestrictionXmlConverter.Convert(userDatabase.RestrictionXml);
                        if (restrictionXml != null)
                        {
                            // Visibility changes run before filter changes, all against the same
                            // parsed object, which is serialized once afterwards.
                            update.ItemVisibilityChanges.ForEach(vis => UpdateVisibility(vis, restrictionXml));
                            update.DimensionFilterChanges.ForEach(filter => UpdateFilter(filter, restrictionXml));

                            UpdateUserDatabaseRestrictionXmlColumn(restrictionXml);
                        }
                    },
                    delete =>
                    {
                        // A delete clears the restriction column but leaves the sub-database name
                        // as it is.
                        UpdateUserDatabaseRestrictionXmlColumn(null);
                    }
                );

                UpdateDashboardsAndFavourites();
            }

            // This is the same single removal pass as in OverwriteRestrictions.
            if (dashboardsWithLinksToAdd.Any())
            {
                DashboardsWithoutAuth.RemoveExternalLinks(dashboardsWithLinksToAdd);
            }

            if (favouritesWithLinksToAdd.Any())
            {
                Favourites.WithoutAuth_RemoveExternalLinks(favouritesWithLinksToAdd);
            }
        }
    }
}
