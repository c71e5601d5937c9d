/*
 * Each test fills a fresh InMemoryRebates store, resolves the handler under test from a container
 * built over it, and then checks both the handler's result and the rows left in the store's lists.
 * The unit of work counters show whether a session ended in commit or rollback. The in-memory
 * rollback undoes nothing, so rows still present after a failure were never removed by the
 * handler. Error lists in a result are indexed by each id's position in the command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Dorlavex.Rebates;
using Dorlavex.Rebates.Domain.CommandHandlers;
using Dorlavex.Rebates.Domain.Entities;
using Xunit;

namespace Dorlavex.Tests.Rebates
{
    /// <summary>
    /// Cloning and deleting rules through the domain handlers over in-memory repositories.
    /// </summary>
    public class CloneAndDeleteRulesTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so each test gets its own store
        /// and no rows are shared.
        /// </summary>
        private readonly InMemoryRebates _db = new();

        [Fact]
        public async Task Cloning_copies_the_rule_and_its_related_rows_under_a_unique_name()
        {
            var source = _db.AddRule("Alpha");
            _db.Brackets.Add(new Bracket { Id = 1, RuleId = source.Id, AmountFrom = 0, AmountTo = 100, Percentage = 1 });
            _db.Brackets.Add(new Bracket { Id = 2, RuleId = source.Id, AmountFrom = 100, Percentage = 2 });
            _db.Inclusions.Add(new Restriction { ID = 3, RebateID = source.Id, BasedOnDimension = "Product", BasedOnCode = "P1" });
            _db.Exclusions.Add(new Restriction { ID = 4, RebateID = source.Id, BasedOnDimension = "Product", BasedOnCode = "P2" });
            _db.Groups.Add(new Group { ID = 5, SetupID = 1, Description = "North" });
            // Links the source rule to group 5 through the join list, so each clone is expected to
            // get its own link to the same group.
            _db.RuleGroups.Add((source.Id, 5));

            // The same id is passed twice, so two clones come from one source; the names Alpha 1
            // and Alpha 2 show a number is appended to keep each name unique.
            var clones = (await Handler<ICloneRules>().HandleAsync(new CloneRulesCommand(new[] { source.Id, source.Id }))).ToList();

            Assert.Equal(new[] { "Alpha 1", "Alpha 2" }, clones.Select(c => c.Name));
            foreach (var clone in clones)
            {
                var stored = _db.Rules[clone.Id];
                Assert.NotEqual(source.Id, clone.Id);
                // AddRule gives the source a LastPosted value, and each clone is expected to have
                // it cleared and to be marked new.
                Assert.Null(stored.LastPosted);
                Assert.True(stored.IsNew);
                Assert.Equal(InMemoryRebates.Username, stored.ModifiedBy);
                // The bracket percentages are expected to be copied under the clone's new id,
                // checked in AmountFrom order.
                Assert.Equal(new decimal?[] { 1, 2 }, _db.Brackets.Where(b => b.RuleId == clone.Id).OrderBy(b => b.AmountFrom).Select(b => b.Percentage));
                Assert.Equal("P1", Assert.Single(_db.Inclusions, r => r.RebateID == clone.Id).BasedOnCode);
                Assert.Equal("P2", Assert.Single(_db.Exclusions, r => r.RebateID == clone.Id).BasedOnCode);
                Assert.Contains((clone.Id, 5), _db.RuleGroups);
            }

            // The source keeps its name and its own two brackets.
            Assert.Equal("Alpha", _db.Rules[source.Id].Name);
            Assert.Equal(2, _db.Brackets.Count(b => b.RuleId == source.Id));
            // One audit log per clone; the second log's serialised data carries the second clone's
            // name.
            Assert.Equal(2, _db.AuditLogs.Count);
            Assert.Contains("\"Name\":\"Alpha 2\"", _db.AuditLogs[1].RebateData);
        }

        [Fact]
        public async Task Cloning_an_unknown_rule_fails_the_whole_session()
        {
            var source = _db.AddRule("Alpha");

            // Id 999 is not in the store, so the command is expected to throw ArgumentException;
            // one rollback and a depth of 0 show the session was opened and then closed by
            // rollback rather than committed.
            await Assert.ThrowsAsync<ArgumentException>(() => Handler<ICloneRules>().HandleAsync(new CloneRulesCommand(new[] { source.Id, 999 })));

            Assert.Equal(1, _db.UnitOfWork.Rollbacks);
            Assert.Equal(0, _db.UnitOfWork.Depth);
        }

        [Fact]
        public async Task Deleting_a_rule_removes_its_children_and_related_rows_and_audits_each()
        {
            var parent = _db.AddRule("Parent");
            // The child points at the parent through parentId and has its own inclusion, so
            // deleting the parent is expected to reach the child's rows too.
            var child = _db.AddRule("Child", RebateType.Child, parent.Id);
            _db.Brackets.Add(new Bracket { Id = 1, RuleId = parent.Id, AmountFrom = 0, Percentage = 1 });
            _db.Inclusions.Add(new Restriction { ID = 2, RebateID = child.Id, BasedOnDimension = "Product", BasedOnCode = "P1" });
            _db.Comments.Add(new Comment { Id = 3, RuleId = parent.Id, Body = "note", AddedBy = "bob" });

            var result = await Handler<IDeleteRules>().HandleAsync(new DeleteRulesCommand(new[] { parent.Id }));

            Assert.True(result.Success);
            Assert.Empty(_db.Rules);
            Assert.Empty(_db.Brackets);
            Assert.Empty(_db.Inclusions);
            Assert.Empty(_db.Comments);
            // Two audit logs for the two deleted rules, each recording the deleted status in its
            // JSON data.
            Assert.Equal(2, _db.AuditLogs.Count);
            Assert.All(_db.AuditLogs, a => Assert.Contains("\"IsDeletedStatus\":true", a.RebateData));
        }

        [Fact]
        public async Task Deleting_a_rule_with_posted_transactions_is_refused()
        {
            var posted = _db.AddRule("Posted");
            _db.Brackets.Add(new Bracket { Id = 1, RuleId = posted.Id, AmountFrom = 0, Percentage = 1 });
            _db.RulesWithPostedTransactions.Add(posted.Id);

            // Index 0 holds the refusal for the posted rule and index 1 the not-found error for
            // 999.
            var result = await Handler<IDeleteRules>().HandleAsync(new DeleteRulesCommand(new[] { posted.Id, 999 }));

            Assert.False(result.Success);
            var refused = Assert.Single(result.Errors[0]);
            Assert.Equal(ErrorCode.CANNOT_DELETE_REBATE_HAS_POSTED_TRANSACTIONS, refused.Code);
            Assert.Equal(posted.Id, refused.Id);
            Assert.Equal(ErrorCode.RULE_DOES_NOT_EXIST, Assert.Single(result.Errors[1]).Code);
            // Nothing of the refused rule is removed and no audit log is written.
            Assert.True(_db.Rules.ContainsKey(posted.Id));
            Assert.Single(_db.Brackets);
            Assert.Empty(_db.AuditLogs);
        }

        [Fact]
        public async Task Deleting_a_parent_is_refused_when_its_child_has_posted_transactions()
        {
            var parent = _db.AddRule("Parent");
            var child = _db.AddRule("Child", RebateType.Child, parent.Id);
            // Only the child has posted transactions, yet the refusal for the parent delete is
            // expected to name the child's id.
            _db.RulesWithPostedTransactions.Add(child.Id);

            var result = await Handler<IDeleteRules>().HandleAsync(new DeleteRulesCommand(new[] { parent.Id }));

            Assert.False(result.Success);
            Assert.Equal(child.Id, Assert.Single(result.Errors[0]).Id);
            Assert.True(_db.Rules.ContainsKey(child.Id));
            // The child is still present and the session was rolled back; since rollback here
            // restores nothing, the child was never deleted.
            Assert.Equal(1, _db.UnitOfWork.Rollbacks);
        }

        /// <summary>
        /// Builds a new container on every call, so each resolved handler is wired to this test's
        /// store.
        /// </summary>
        private T Handler<T>() => _db.BuildContainer().Resolve<T>();
    }
}
