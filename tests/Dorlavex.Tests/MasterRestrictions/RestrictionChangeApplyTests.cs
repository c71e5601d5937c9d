/*
 * Drives RestrictionChangeContext.ApplyRestrictionChanges for one user and one database, with the
 * stored restriction held in a plain UserDatabase object. Rows hands that object to the context,
 * and the AuditLog proxy writes the context's audited updates straight onto it. The tests then
 * parse its RestrictionXml to see the result. Metadata supplies the dimensions, measures and
 * streams that change ids are resolved against, and Nothing stands in for the favourite and
 * dashboard services.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Dorlavex.Database.Metadata;
using Dorlavex.ETL.DatabaseDesigns;
using Dorlavex.Identity;
using Dorlavex.Master.Caches;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Converters;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Users.Restrictions;
using Dorlavex.Master.Queryables;
using Dorlavex.Master.Repositories;
using Dorlavex.QueryModels;
using Xunit;

namespace Dorlavex.Tests.MasterRestrictions
{
    /// <summary>
    /// RestrictionChangeContext.ApplyRestrictionChanges: the bulk user update applies each database's
    /// change to the user's stored restriction (visibility, dimension filters, sub-database, delete).
    /// </summary>
    public class RestrictionChangeApplyTests
    {
        /// <summary>
        /// A mutable holder that the context updates; the tests read RestrictionXml and
        /// SubDatabaseName back from it.
        /// </summary>
        private class UserDatabase : IUserDatabaseModel
        {
            public int DatabaseID { get; set; }
            public int? DefaultPeriodID { get; set; }
            public string RestrictionXml { get; set; }
            public int UserID { get; set; }
            public string SubDatabaseName { get; set; }
        }

        /// <summary>Answers every call of an interface with an empty sequence or the default value.</summary>
        private class Nothing<T> : RealProxy
        {
            public Nothing() : base(typeof(T)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var returns = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
                // Only List<T> and IEnumerable<T> get empty values; other generic collection types
                // get null. void is excluded because it counts as a value type but cannot be
                // instantiated, so it gets null along with all reference types.
                object result = returns.IsGenericType && returns.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(returns)
                    : returns.IsGenericType && returns.GetGenericTypeDefinition() == typeof(IEnumerable<>) ? Array.CreateInstance(returns.GetGenericArguments()[0], 0)
                    : returns.IsValueType && returns != typeof(void) ? Activator.CreateInstance(returns) : null;
                // No out arguments are returned, hence the null and the zero.
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }

            public static T Instance => (T)new Nothing<T>().GetTransparentProxy();
        }

        /// <summary>Writes audited updates straight to the property, as LogAuditContext does after logging.</summary>
        private class AuditLog : RealProxy
        {
            public AuditLog() : base(typeof(ILogAuditContext)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                // Only Update is acted on; any other audit call returns null and changes nothing.
                if (call.MethodName == nameof(ILogAuditContext.Update))
                {
                    var property = (LambdaExpression)call.Args[0];
                    var member = (System.Reflection.PropertyInfo)((MemberExpression)property.Body).Member;
                    // Compiling and invoking the expression to the left of the property gives the
                    // object that owns it, and the new value is then set on that object. A first
                    // argument whose body is not a property access would fail the casts.
                    var target = Expression.Lambda(((MemberExpression)property.Body).Expression).Compile().DynamicInvoke();
                    member.SetValue(target, call.Args[1]);
                }
                return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
            }
        }

        private class Rows : IUserRestrictionQuery
        {
            /// <summary>
            /// Rows the test adds; lookups filter this list instead of a database.
            /// </summary>
            public List<IUserRestrictionQuery.Row> All { get; } = new List<IUserRestrictionQuery.Row>();
            public IQueryable<IUserRestrictionQuery.Row> QueryByUsersAndDatabases(IEnumerable<UserId> userIds, IEnumerable<DatabaseId> databaseIds) => throw new NotSupportedException();
            /// <summary>
            /// Keeps rows whose user id and database id are both requested; the other two members
            /// throw, so the test fails if the context calls them.
            /// </summary>
            public IEnumerable<IUserRestrictionQuery.Row> ConsumeByUsersAndDatabases(IEnumerable<UserId> userIds, IEnumerable<DatabaseId> databaseIds)
                => All.Where(r => userIds.Contains(UserId.From(r.UserId)) && databaseIds.Contains(DatabaseId.From(r.DatabaseId)));
            public RestrictionXml CurrentRestrictionFor(IUserRestrictionQuery.Row row) => throw new NotSupportedException();
        }

        private class Metadata : IDatabaseMetadataCache
        {
            /// <summary>
            /// Only the view is served; asking for the raw metadata throws.
            /// </summary>
            public DatabaseMetadata GetOrGenerateValue(string databaseName) => throw new NotSupportedException();
            /// <summary>
            /// Dimension 3 is Region, with a Code text property, and dimension 7 is Product;
            /// measures 1 and 2 are Sales and Cost; the stream list is empty, so no stream id can
            /// match.
            /// </summary>
            public DatabaseMetadataView GetOrGenerateView(string databaseName) => new DatabaseMetadataView(new DatabaseMetadata
            {
                Dimensions = new List<Dimension>
                {
                    new Dimension { ID = 3, Name = "Region", Properties = { new Property("Code", "Text", 31) } },
                    new Dimension { ID = 7, Name = "Product" }
                },
                Measures = new List<Measure> { new Measure { ID = 1, Name = "Sales" }, new Measure { ID = 2, Name = "Cost" } },
                Streams = new List<Stream>()
            });
        }

        /// <summary>The stored column holds restriction XML (OverwriteRestrictions writes ToString(false)).</summary>
        private class XmlConverter : IRestrictionXmlJsonConverter
        {
            /// <summary>
            /// A null or empty column means no restriction and returns null without parsing.
            /// </summary>
            public RestrictionXml Convert(string input) => string.IsNullOrEmpty(input) ? null : RestrictionXml.FromXml(input);
        }

        private static (RestrictionChangeContext context, UserDatabase userDatabase) Arrange()
        {
            // The starting restriction has Region as its only dimension entry.
            var stored = new RestrictionXml { Dimensions = { new RestrictionXml.ListItem("Region") } };
            var userDatabase = new UserDatabase { UserID = 5, DatabaseID = 12, RestrictionXml = stored.ToString(false) };
            var rows = new Rows();
            // The row ties user 5 to database 12 and carries the UserDatabase object that the
            // context changes.
            rows.All.Add(new IUserRestrictionQuery.Row { UserId = 5, DatabaseId = 12, DatabaseName = "db", DatabaseDisplayName = "DB", UserName = "jo", UserDatabase = userDatabase });
            var context = new RestrictionChangeContext(rows, (ILogAuditContext)new AuditLog().GetTransparentProxy(), new Metadata(), new XmlConverter(),
                Nothing<IFavouriteContext>.Instance, Nothing<IDashboardRepository>.Instance, Nothing<IDashboardContextWithoutAuth>.Instance, new ExpressionCache());
            return (context, userDatabase);
        }

        private static void Apply(RestrictionChangeContext context, RestrictionChange change)
            => context.ApplyRestrictionChanges(ImmutableList.Create(UserId.From(5)), ImmutableDictionary<DatabaseId, RestrictionChange>.Empty.Add(DatabaseId.From(12), change));

        [Fact]
        public void An_update_applies_visibility_filters_and_sub_database_to_the_stored_restriction()
        {
            var (context, userDatabase) = Arrange();
            var all = new UserSetSelection.All();

            // For all users: sub-database North, Product shown and Region hidden, Sales hidden,
            // stream 99 shown, and Region filtered to Code equal to N.
            Apply(context, new RestrictionChange.Update(
                ImmutableList.Create(new SubDatabaseAssignmentChange(all, SubDatabaseName.From("North"))),
                ImmutableList.Create<ItemVisibilityChange>(
                    new ItemVisibilityChange.Dimension(ItemId.From(7), VisibilityState.Visible, all),
                    new ItemVisibilityChange.Dimension(ItemId.From(3), VisibilityState.Hidden, all),
                    new ItemVisibilityChange.Measure(ItemId.From(1), VisibilityState.Hidden, all),
                    new ItemVisibilityChange.Stream(ItemId.From(99), VisibilityState.Visible, all)),
                ImmutableList.Create<FilterChange>(new FilterChange.Set(DimensionId.From(3), new DimensionFilter.And(ImmutableList.Create<DimensionFilterCondition>(
                    new DimensionFilterCondition.Equal(PropertyName.From("Code"), ImmutableList.Create(PropertyValue.From("N")))))))));

            var result = RestrictionXml.FromXml(userDatabase.RestrictionXml);
            Assert.Equal("North", userDatabase.SubDatabaseName);
            // Region is hidden and Product is shown, so the dimension list goes from Region to
            // Product.
            Assert.Equal(new[] { "Product" }, result.Dimensions.Select(d => d.Name));
            // Hiding from a list with no entries (all visible) keeps every other measure visible.
            Assert.Equal(new[] { "Cost" }, result.Measures.Select(m => m.Name));
            // Stream 99 is not in the metadata, so showing it adds no stream.
            Assert.Empty(result.Streams);
            var criteria = Assert.Single(result.DimensionSplitCriteria);
            // The filter is kept for Region even though Region is now hidden, as one AND criterion
            // whose filter is N.
            Assert.Equal(("Region", "AND", "N"), (criteria.Dimension, criteria.Condition, Assert.Single(criteria.EntityCriteria).Filter));

            // Clearing the filter removes the criterion again.
            Apply(context, new RestrictionChange.Update(ImmutableList<SubDatabaseAssignmentChange>.Empty, ImmutableList<ItemVisibilityChange>.Empty,
                ImmutableList.Create<FilterChange>(new FilterChange.Clear(DimensionId.From(3)))));
            Assert.Empty(RestrictionXml.FromXml(userDatabase.RestrictionXml).DimensionSplitCriteria);
        }

        [Fact]
        public void A_delete_clears_the_restriction_but_keeps_the_sub_database()
        {
            var (context, userDatabase) = Arrange();
            // Set before the delete so the test can see it survive.
            userDatabase.SubDatabaseName = "North";

            Apply(context, new RestrictionChange.Delete());

            // The stored restriction becomes null, which XmlConverter reads back as no
            // restriction.
            Assert.Null(userDatabase.RestrictionXml);
            Assert.Equal("North", userDatabase.SubDatabaseName);
        }
    }
}
