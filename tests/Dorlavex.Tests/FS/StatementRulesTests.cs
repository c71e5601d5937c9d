/*
 * Tests FS rules. StatementLayoutValidator's messages, and two validation decorators that wrap an
 * inner command handler and only forward commands that pass: the budget-mapping one and the
 * internal rename-statement one, built through reflection. The ordering of statement details by
 * their expression references is tested too. Stored rows come from FakeDbSet, which serves queries
 * from an in-memory list, and both decorators take an AutoMapper mapper built from MappingProfile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using AutoMapper;
using Dorlavex.FS;
using Dorlavex.FS.Calculation.Exceptions;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Handlers;
using Dorlavex.FS.Handlers.GetTopologicallyOrderedDetails;
using Dorlavex.FS.Handlers.UpdateBudgetMapping;
using Dorlavex.Master.Handlers.RenameStatement;
using Dorlavex.FS.Mapping;
using Dorlavex.FS.Models;
using Dorlavex.FS.Validation;
using Shared.CQS;
using Shared.Exceptions;
using Xunit;

namespace Dorlavex.Tests.FS
{
    public class StatementRulesTests
    {
        [Theory]
        [InlineData("P&L", null)]
        [InlineData(" ", "Name:REQUIRED_PROPERTY")]
        [InlineData(" existing layout ", "Name:NOT_UNIQUE")]
        [InlineData("123456789012345678901234567890123456789012345678901", "Name:MAX_LENGTH:50")]
        public void Layout_name_is_required_unique_and_at_most_50_characters(string name, string expected)
        {
            // Layout 1 is the only other layout. " existing layout " still clashes with it, so the
            // name check ignores case and surrounding spaces. A whitespace-only name counts as
            // absent, and the 51-character name fails the 50 limit.
            var others = new[] { new StatementLayout { ID = 1, Name = "Existing Layout" } };

            var messages = new StatementLayoutValidator(others).ValidateAndReturnMessages(new StatementLayout { ID = 2, Name = name });

            // Each message is reduced to "Property:Value"; a null expected value means no messages
            // at all.
            Assert.Equal(expected == null ? new string[0] : new[] { expected }, messages.Select(m => m.Property + ":" + m.Value));
        }

        [Fact]
        public void Budget_mapping_update_runs_only_when_the_mapping_is_valid_against_the_others_in_its_database()
        {
            // Mappings live in databases 7 and 8, so names only clash within one database.
            var stored = new FakeDbSet<EFBudgetMapping>(
                new EFBudgetMapping { ID = 1, DatabaseID = 7, Name = "Budget" },
                new EFBudgetMapping { ID = 2, DatabaseID = 8, Name = "Other" });
            var inner = new RecordingHandler();
            var mapper = new MapperConfiguration(c => c.AddProfile<MappingProfile>()).CreateMapper();
            // The statistical-stream set is empty; only the mappings set holds rows.
            var decorator = new BudgetMappingValidationDecorator<UpdateBudgetMappingCommand>(inner, stored, new FakeDbSet<EFBudgetMappingStatisticalStream>(), mapper);

            // Renaming mapping 2 onto its own database's free name, and updating mapping 1 itself, pass.
            decorator.Handle(Command(2, 8, "Budget"));
            decorator.Handle(Command(1, 7, "Budget"));
            // Both valid commands reached the inner handler.
            Assert.Equal(2, inner.Handled);

            // ID 3 in database 7 named "budget " clashes with mapping 1, again ignoring case and
            // trailing space.
            var clash = Assert.Throws<NotValidException>(() => decorator.Handle(Command(3, 7, "budget ")));
            Assert.Contains(clash.Report.Messages, m => m.Property == "Name" && m.Value == "NOT_UNIQUE");

            var missingStream = Command(3, 7, "New");
            // The stream names a StatisticalStream but no StatisticalVarianceStream, which the
            // next assertion expects as a required property.
            missingStream.BudgetMapping.StatisticalStreams = new[] { new BudgetMappingStatisticalStream { StatisticalStream = "Heads" } };
            var invalid = Assert.Throws<NotValidException>(() => decorator.Handle(missingStream));
            Assert.Contains(invalid.Report.Messages, m => m.Property.EndsWith("StatisticalVarianceStream") && m.Value == "REQUIRED_PROPERTY");
            // The count is still 2, so neither rejected command reached the inner handler.
            Assert.Equal(2, inner.Handled);
        }

        [Fact]
        public void A_statement_cannot_be_renamed_to_the_name_of_another_statement_of_its_database()
        {
            var stored = new FakeDbSet<EFStatement>(
                new EFStatement { ID = 1, DatabaseID = 7, Name = "P&L", Type = "Profit and Loss" },
                new EFStatement { ID = 2, DatabaseID = 7, Name = "Budget P&L", Type = "Profit and Loss" });
            var inner = AutoFake.Of<ICommandHandler<RenameStatementCommand>>();
            var mapper = new MapperConfiguration(c => c.AddProfile<MappingProfile>()).CreateMapper();
            // The decorator is an open generic looked up by name in StatementsService's assembly
            // and closed over RenameStatementCommand. Its constructor takes the inner handler, the
            // stored statements and the mapper, in that order.
            var decorator = (ICommandHandler<RenameStatementCommand>)Activator.CreateInstance(typeof(StatementsService).Assembly
                .GetType("Dorlavex.FS.Handlers.RenameStatement.RenameStatementValidationDecorator`1").MakeGenericType(typeof(RenameStatementCommand)), inner.Object, stored, mapper);
            var statement = new Statement { ID = 2, DatabaseID = 7, Name = "Budget P&L", Type = "Profit and Loss" };

            decorator.Handle(new RenameStatementCommand { Statement = statement, NewStatementName = "Forecast P&L" });
            // "p&l" clashes with statement 1 in the same database, case ignored.
            var clash = Assert.Throws<NotValidException>(() => decorator.Handle(new RenameStatementCommand { Statement = statement, NewStatementName = "p&l" }));

            Assert.Contains(clash.Report.Messages, m => m.Property == "Name" && m.Value == "NOT_UNIQUE");
            // Only the valid rename reached the inner handler.
            Assert.Single(inner.Calls);
        }

        [Fact]
        public void Calculations_come_after_the_rows_they_refer_to_and_cycles_are_refused()
        {
            var handler = new StatementCalcuationService().GetTopologicallyOrderedDetails;
            var total = new StatementDetail { Identifier = "total", Expression = "[sales]-[costs]" };
            var sales = new StatementDetail { Identifier = "sales" };
            var costs = new StatementDetail { Identifier = "costs", Expression = "[sales]*2" };

            // The details go in as total, costs, sales. Costs refers to sales and total refers to
            // both, so the output must read sales, costs, total.
            var ordered = handler.Handle(new GetTopologicallyOrderedDetailsQuery { OriginalDetailsList = new[] { total, costs, sales } }).Select(d => d.Identifier).ToList();

            Assert.True(ordered.IndexOf("sales") < ordered.IndexOf("costs") && ordered.IndexOf("costs") < ordered.IndexOf("total"));
            // Sales now refers to total, which closes the loop total → sales → total.
            sales.Expression = "[total]";
            Assert.Throws<CyclicDependencyException>(() => handler.Handle(new GetTopologicallyOrderedDetailsQuery { OriginalDetailsList = new[] { total, costs, sales } }));
        }

        /// <summary>
        /// Builds a budget-mapping update in which only the ID, the database and the name vary;
        /// both streams are always filled.
        /// </summary>
        private static UpdateBudgetMappingCommand Command(int id, int databaseId, string name) => new UpdateBudgetMappingCommand
        {
            DatabaseID = databaseId,
            BudgetMapping = new BudgetMapping { ID = id, Name = name, ProfitAndLossStream = "Budget", BalanceSheetStream = "Budget BS" }
        };

        private class RecordingHandler : ICommandHandler<UpdateBudgetMappingCommand>
        {
            /// <summary>
            /// Counts the commands that got past a decorator.
            /// </summary>
            public int Handled { get; private set; }
            public void Handle(UpdateBudgetMappingCommand command) => Handled++;
        }

        // An in-memory DbSet: EF6 allows test doubles that re-implement IQueryable over a list.
        private class FakeDbSet<T> : DbSet<T>, IQueryable<T> where T : class
        {
            private readonly IQueryable<T> items;
            /// <summary>
            /// The items are copied to a list, so changing the passed array later does not change
            /// the set.
            /// </summary>
            public FakeDbSet(params T[] items) => this.items = items.ToList().AsQueryable();
            /// <summary>
            /// These explicit IQueryable members point LINQ at the in-memory list, so queries made
            /// by a decorator run as LINQ to Objects.
            /// </summary>
            Type IQueryable.ElementType => items.ElementType;
            Expression IQueryable.Expression => items.Expression;
            IQueryProvider IQueryable.Provider => items.Provider;
            IEnumerator<T> IEnumerable<T>.GetEnumerator() => items.GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
        }
    }
}
