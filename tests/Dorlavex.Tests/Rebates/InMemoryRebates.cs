/*
 * Holds each rebates table in a list, set or dictionary on one object, and a set of small
 * repository classes read and write these through the domain's repository interfaces.
 * BuildContainer registers those repositories, a counting unit of work and a fixed user next to
 * the domain components, so a handler resolved from it acts on the same lists a test fills and
 * inspects. Ids for rows the code inserts come from one counter shared by all tables and starting
 * at 100, which keeps them apart from the small ids tests set by hand. Most reads and writes pass
 * through a JSON round trip, so changes a handler later makes to an object it passed in or got
 * back do not reach the stored row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Dorlavex.Rebates;
using Dorlavex.Rebates.CoreServices;
using Dorlavex.Rebates.Domain;
using Dorlavex.Rebates.Domain.Entities;
using Dorlavex.Rebates.Domain.Entities.Audit;
using Dorlavex.Rebates.Domain.Services;
using Newtonsoft.Json;

namespace Dorlavex.Tests.Rebates
{
    /// <summary>
    /// The rebates tables held in lists, behind the domain's repository interfaces, and a container
    /// that joins them to the domain handlers the way the application does. Reads hand out copies,
    /// as rows read from a database would be.
    /// </summary>
    public sealed class InMemoryRebates
    {
        /// <summary>
        /// The default username for the container's user; tests compare AddedBy and ModifiedBy with
        /// it and use it as the author of comments the handlers should let through.
        /// </summary>
        public const string Username = "alice";

        /// <summary>
        /// The single project, ID 1, which AddRule gives to every rule, with both payable and
        /// receivable enabled.
        /// </summary>
        public List<Project> Projects { get; } = new() { new Project { ID = 1, Name = "Project", PayableEnabled = true, ReceivableEnabled = true } };
        /// <summary>
        /// Keyed by rule id; AddRule and the repository's insert and update all store under the
        /// rule's own Id.
        /// </summary>
        public Dictionary<int, Rule> Rules { get; } = new();
        public List<Bracket> Brackets { get; } = new();
        public List<Restriction> Inclusions { get; } = new();
        public List<Restriction> Exclusions { get; } = new();
        public List<Group> Groups { get; } = new();
        /// <summary>
        /// Rule-to-group links held as pairs; the groups themselves live in Groups.
        /// </summary>
        public List<(int RuleId, int GroupId)> RuleGroups { get; } = new();
        public List<Comment> Comments { get; } = new();
        /// <summary>
        /// Rule ids treated as having posted transactions; the calculation result repository
        /// answers from this set and removes an id when told to delete that rule's posted
        /// transactions.
        /// </summary>
        public HashSet<int> RulesWithPostedTransactions { get; } = new();
        /// <summary>
        /// Bracket ids reported as having transactions by GetTransactionsExistForBracketAsync.
        /// </summary>
        public HashSet<int> BracketsWithTransactions { get; } = new();
        /// <summary>
        /// Audit rows are stored exactly as the handler passed them, with no copy.
        /// </summary>
        public List<AuditLog> AuditLogs { get; } = new();
        /// <summary>
        /// One unit of work shared by every container built from this store, so its counters add up
        /// across all handlers a test resolves.
        /// </summary>
        public FakeUnitOfWork UnitOfWork { get; } = new();

        private int _nextId = 100;

        /// <summary>
        /// The post-increment returns the current value first: the first call gives 100 and the
        /// next 101, whichever table the id is for.
        /// </summary>
        public int NextId() => _nextId++;

        /// <summary>
        /// A builder passed in may already hold registrations. The domain components are registered
        /// next, and this store's instances last, so under Autofac's rule that the last
        /// registration wins as the default, these instances take precedence for their services.
        /// </summary>
        public IContainer BuildContainer(ContainerBuilder builder = null, string username = Username)
        {
            builder ??= new ContainerBuilder();
            builder.RegisterRebatesDomainComponents();
            builder.RegisterInstance(UnitOfWork).As<IUnitOfWork>();
            // The user id is always 7; only the username varies, through the parameter.
            builder.RegisterInstance(new User(7, username)).As<IUser>();
            builder.RegisterInstance(new RuleRepository(this)).As<IRuleRepository>();
            builder.RegisterInstance(new BracketRepository(this)).As<IBracketRepository>();
            // One RestrictionRepository class serves both inclusions and exclusions; each instance
            // writes only to the list it is given.
            builder.RegisterInstance(new RestrictionRepository(this, Inclusions)).As<IInclusionRepository>();
            builder.RegisterInstance(new RestrictionRepository(this, Exclusions)).As<IExclusionRepository>();
            builder.RegisterInstance(new GroupRepository(this)).As<IGroupRepository>();
            builder.RegisterInstance(new ProjectRepository(this)).As<IProjectRepository>();
            builder.RegisterInstance(new CommentRepository(this)).As<ICommentRepository>();
            builder.RegisterInstance(new CalculationResultRepository(this)).As<ICalculationResultRepository>();
            // One object answers four interfaces; apart from audit logs, its members do nothing or
            // find nothing.
            builder.RegisterInstance(new OtherRepositories(this))
                .As<IAttachmentRepository>().As<ICalculationRepository>().As<ICalculationLogRepository>().As<IAuditLogRepository>();
            return builder.Build();
        }

        /// <summary>
        /// Adds a rule directly, without the copy the repository makes, and returns the stored
        /// object itself, so a test can read its generated Id and any later change to it alters the
        /// stored row.
        /// </summary>
        public Rule AddRule(string name, RebateType type = RebateType.Payable, int? parentId = null)
        {
            // Child rules get no calculation method, type, bracket period, retrospective type or
            // measure; every other type gets percentage, absolute, yearly brackets, retrospection
            // off and the Sales measure.
            var rule = new Rule
            {
                Id = NextId(),
                Name = name,
                ProjectId = 1,
                Type = type,
                ParentId = parentId,
                BasedOnDimension = "Customer",
                BasedOnCode = "C1",
                ValidFrom = new DateTime(2024, 1, 1),
                LastPosted = new DateTime(2024, 6, 30),
                CalculationMethod = type == RebateType.Child ? null : BracketCalculationMethod.Percentage,
                CalculationType = type == RebateType.Child ? null : CalculationType.Absolute,
                BracketPeriod = type == RebateType.Child ? null : BracketPeriodType.Year,
                RetrospectiveType = type == RebateType.Child ? null : RetrospectiveType.Off,
                BasedOnMeasure = type == RebateType.Child ? null : "Sales"
            };
            Rules[rule.Id] = rule;
            return rule;
        }

        /// <summary>
        /// Makes an independent copy by serialising value to JSON text with Newtonsoft.Json and
        /// reading it back; null comes back as default without being serialised.
        /// </summary>
        internal static T Copy<T>(T value) => value == null ? default : JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));

        /// <summary>
        /// A positional record, so its ID and Username properties come from the constructor
        /// arguments.
        /// </summary>
        private sealed record User(int ID, string Username) : IUser;

        /// <summary>
        /// Counts sessions the way the SQL unit of work nests them; nothing is undone on rollback.
        /// </summary>
        public sealed class FakeUnitOfWork : IUnitOfWork
        {
            /// <summary>
            /// The number of open sessions: BeginAsync adds one, and Commit and Rollback each take
            /// one away.
            /// </summary>
            public int Depth { get; private set; }
            public int Commits { get; private set; }
            public int Rollbacks { get; private set; }

            public Task BeginAsync()
            {
                Depth++;
                return Task.CompletedTask;
            }

            public void Commit()
            {
                Depth--;
                Commits++;
            }

            public void Rollback()
            {
                Depth--;
                Rollbacks++;
            }

            /// <summary>
            /// Runs through the generic overload with a dummy result of 0, so both overloads share
            /// the begin, commit and rollback steps.
            /// </summary>
            public async Task InvokeInSessionAsync(Func<Task> function) =>
                await InvokeInSessionAsync(async () => { await function(); return 0; });

            /// <summary>
            /// Opens a session, then commits if the function completes, or rolls back and rethrows
            /// if it throws; a bare throw keeps the original exception. For example, a function
            /// that throws ArgumentException leaves Depth back where it started, raises Rollbacks
            /// by one and passes the same ArgumentException to the caller.
            /// </summary>
            public async Task<T> InvokeInSessionAsync<T>(Func<Task<T>> function)
            {
                await BeginAsync();
                try
                {
                    var result = await function();
                    Commit();
                    return result;
                }
                catch
                {
                    Rollback();
                    throw;
                }
            }

            /// <summary>
            /// Does nothing, so the counters stay readable after the container disposes the unit of
            /// work.
            /// </summary>
            public void Dispose()
            {
            }
        }

        /// <summary>
        /// The primary constructor captures db, and every method reads or writes db.Rules.
        /// </summary>
        private sealed class RuleRepository(InMemoryRebates db) : IRuleRepository
        {
            /// <summary>
            /// Removing an id that is not stored just gives false inside the task, and no error is
            /// raised.
            /// </summary>
            public Task DeleteAsync(int ruleId) => Task.FromResult(db.Rules.Remove(ruleId));
            /// <summary>
            /// An unknown id gives null, since Copy passes null through.
            /// </summary>
            public Task<Rule> GetByIdAsync(int ruleId) => Task.FromResult(Copy(db.Rules.TryGetValue(ruleId, out var r) ? r : null));
            public Task<IEnumerable<Rule>> GetByIdsAsync(IEnumerable<int> ruleIds) => Many(r => ruleIds.Contains(r.Id));
            public Task<IEnumerable<Rule>> GetByParentRuleIdAsync(int parentRuleId) => Many(r => r.ParentId == parentRuleId);
            public Task<IEnumerable<Rule>> GetByProjectIdAsync(int projectId) => Many(r => r.ProjectId == projectId);
            public Task<IEnumerable<Rule>> GetByProjectIdsAsync(IEnumerable<int> projectIds) => Many(r => projectIds.Contains(r.ProjectId));
            /// <summary>
            /// Ids not in the store are absent from the returned map.
            /// </summary>
            public Task<IDictionary<int, int>> GetProjectIdsForRuleIds(IEnumerable<int> ruleIds) =>
                Task.FromResult<IDictionary<int, int>>(db.Rules.Values.Where(r => ruleIds.Contains(r.Id)).ToDictionary(r => r.Id, r => r.ProjectId));
            public Task<IEnumerable<RuleBasicPropertiesForValidation>> GetRuleBasicPropertiesForValidation() =>
                Task.FromResult<IEnumerable<RuleBasicPropertiesForValidation>>(db.Rules.Values
                    .Select(r => new RuleBasicPropertiesForValidation { Id = r.Id, Name = r.Name, Type = r.Type, ProjectId = r.ProjectId }).ToList());

            /// <summary>
            /// Stores a copy under a fresh id and returns that id; the caller's rule keeps its old
            /// Id, so callers must use the returned value.
            /// </summary>
            public Task<int> InsertAsync(Rule rule)
            {
                var copy = Copy(rule);
                copy.Id = db.NextId();
                db.Rules[copy.Id] = copy;
                return Task.FromResult(copy.Id);
            }

            public Task UpdateAsync(Rule rule)
            {
                // Replaces the whole row with a copy, adding it if the id is new.
                db.Rules[rule.Id] = Copy(rule);
                return Task.CompletedTask;
            }

            /// <summary>
            /// ToList runs the query at once, so the result does not follow later changes to
            /// db.Rules.
            /// </summary>
            private Task<IEnumerable<Rule>> Many(Func<Rule, bool> predicate) =>
                Task.FromResult<IEnumerable<Rule>>(db.Rules.Values.Where(predicate).Select(Copy).ToList());
        }

        private sealed class BracketRepository(InMemoryRebates db) : IBracketRepository
        {
            /// <summary>
            /// Each bracket is copied and then given a fresh id and the target ruleId, whatever
            /// RuleId it carried; the caller's objects are left unchanged.
            /// </summary>
            public Task CreateBracketsForRuleAsync(int ruleId, IEnumerable<Bracket> brackets)
            {
                foreach (var bracket in brackets.Select(Copy))
                {
                    bracket.Id = db.NextId();
                    bracket.RuleId = ruleId;
                    db.Brackets.Add(bracket);
                }

                return Task.CompletedTask;
            }

            /// <summary>
            /// RemoveAll's count becomes the task result, which the plain Task return type hides
            /// from callers.
            /// </summary>
            public Task DeleteByRuleIdAsync(int ruleId) => Task.FromResult(db.Brackets.RemoveAll(b => b.RuleId == ruleId));
            public Task<IEnumerable<Bracket>> GetByRuleIdAsync(int ruleId) => GetByRuleIdsAsync(new[] { ruleId });
            public Task<IEnumerable<Bracket>> GetByRuleIdsAsync(IEnumerable<int> ruleIds) =>
                Task.FromResult<IEnumerable<Bracket>>(db.Brackets.Where(b => ruleIds.Contains(b.RuleId)).Select(Copy).ToList());

            /// <summary>
            /// The input is listed before the delete, so an input that lazily reads db.Brackets for
            /// this rule is neither emptied by the delete nor enumerated while rows are being
            /// added.
            /// </summary>
            public async Task UpdateBracketsForRuleAsync(int ruleId, IEnumerable<Bracket> brackets)
            {
                var list = brackets.ToList();
                await DeleteByRuleIdAsync(ruleId);
                await CreateBracketsForRuleAsync(ruleId, list);
            }
        }

        /// <summary>
        /// Serves both restriction interfaces; table decides which list is used, while ids still
        /// come from the store's shared counter.
        /// </summary>
        private sealed class RestrictionRepository(InMemoryRebates db, List<Restriction> table) : IInclusionRepository, IExclusionRepository
        {
            public Task CreateRestrictionsForRule(int ruleId, IEnumerable<Restriction> restrictions)
            {
                // A null restrictions argument is treated as an empty one.
                foreach (var restriction in (restrictions ?? Enumerable.Empty<Restriction>()).Select(Copy))
                {
                    restriction.ID = db.NextId();
                    restriction.RebateID = ruleId;
                    table.Add(restriction);
                }

                return Task.CompletedTask;
            }

            public Task DeleteByRuleIdAsync(int ruleId) => Task.FromResult(table.RemoveAll(r => r.RebateID == ruleId));
            public Task<IEnumerable<Restriction>> GetByRuleIdAsync(int ruleId) => GetByRuleIdsAsync(new[] { ruleId });
            public Task<IEnumerable<Restriction>> GetByRuleIdsAsync(IEnumerable<int> ruleIds) =>
                Task.FromResult<IEnumerable<Restriction>>(table.Where(r => ruleIds.Contains(r.RebateID)).Select(Copy).ToList());

            /// <summary>
            /// Uses the same order as the bracket update: list the input, delete the rule's rows,
            /// then recreate them with fresh ids.
            /// </summary>
            public async Task UpdateRestrictionsForRule(int ruleId, IEnumerable<Restriction> restrictions)
            {
                var list = restrictions.ToList();
                await DeleteByRuleIdAsync(ruleId);
                await CreateRestrictionsForRule(ruleId, list);
            }
        }

        private sealed class GroupRepository(InMemoryRebates db) : IGroupRepository
        {
            /// <summary>
            /// Only links are written; the groups are expected to be in Groups already, and nothing
            /// here checks that.
            /// </summary>
            public Task CreateGroupsForRuleAsync(int ruleId, IEnumerable<Group> groups)
            {
                db.RuleGroups.AddRange(groups.Select(g => (ruleId, g.ID)));
                return Task.CompletedTask;
            }

            public Task<IEnumerable<Group>> GetByProjectIdAsync(int projectId) => GetByProjectIdsAsync(new[] { projectId });
            /// <summary>
            /// A group's SetupID is matched against the project ids.
            /// </summary>
            public Task<IEnumerable<Group>> GetByProjectIdsAsync(IEnumerable<int> projectIds) =>
                Task.FromResult<IEnumerable<Group>>(db.Groups.Where(g => projectIds.Contains(g.SetupID)).Select(Copy).ToList());
            /// <summary>
            /// Single throws if a linked group id is missing from Groups or appears there twice.
            /// </summary>
            public Task<IEnumerable<Group>> GetByRuleIdAsync(int ruleId) =>
                Task.FromResult<IEnumerable<Group>>(db.RuleGroups.Where(l => l.RuleId == ruleId).Select(l => Copy(db.Groups.Single(g => g.ID == l.GroupId))).ToList());
            /// <summary>
            /// Each linked rule id is mapped to copies of its groups; a rule with no links is
            /// absent from the lookup and reads back as an empty sequence.
            /// </summary>
            public Task<ILookup<int, Group>> GetByRuleIdsAsync(IEnumerable<int> ruleIds) =>
                Task.FromResult(db.RuleGroups.Where(l => ruleIds.Contains(l.RuleId)).ToLookup(l => l.RuleId, l => Copy(db.Groups.Single(g => g.ID == l.GroupId))));
            /// <summary>
            /// Duplicate descriptions collapse into one set entry.
            /// </summary>
            public async Task<HashSet<string>> GetDescriptionsByProjectIdAsync(int projectId) => new((await GetByProjectIdAsync(projectId)).Select(g => g.Description));
            public async Task<HashSet<string>> GetDescriptionsByRuleIdAsync(int ruleId) => new((await GetByRuleIdAsync(ruleId)).Select(g => g.Description));

            /// <summary>
            /// Unlike the rule insert, the new id is first written onto the caller's group and a
            /// copy is then stored, so the caller's object and the stored row share the id.
            /// </summary>
            public Task<int> InsertAsync(Group group)
            {
                group.ID = db.NextId();
                db.Groups.Add(Copy(group));
                return Task.FromResult(group.ID);
            }

            public Task RemoveGroupsFromRuleAsync(int ruleId) => Task.FromResult(db.RuleGroups.RemoveAll(l => l.RuleId == ruleId));

            public async Task UpdateGroupsForRuleAsync(int ruleId, IEnumerable<Group> groups)
            {
                var list = groups.ToList();
                await RemoveGroupsFromRuleAsync(ruleId);
                await CreateGroupsForRuleAsync(ruleId, list);
            }
        }

        private sealed class ProjectRepository(InMemoryRebates db) : IProjectRepository
        {
            public Task<IEnumerable<Project>> GetAllAsync() => Task.FromResult<IEnumerable<Project>>(db.Projects.Select(Copy).ToList());
            /// <summary>
            /// An unknown project id gives null.
            /// </summary>
            public Task<Project> GetByIdAsync(int projectId) => Task.FromResult(Copy(db.Projects.FirstOrDefault(p => p.ID == projectId)));
        }

        private sealed class CommentRepository(InMemoryRebates db) : ICommentRepository
        {
            public Task DeleteByIdAsync(int commentId) => Task.FromResult(db.Comments.RemoveAll(c => c.Id == commentId));
            public Task DeleteByRuleIdAsync(int ruleId) => Task.FromResult(db.Comments.RemoveAll(c => c.RuleId == ruleId));
            public Task<Comment> GetByIdAsync(int commentId) => Task.FromResult(Copy(db.Comments.FirstOrDefault(c => c.Id == commentId)));
            public Task<IEnumerable<Comment>> GetByRuleIdAsync(int ruleId) => GetByRuleIdsAsync(new[] { ruleId });
            public Task<IEnumerable<Comment>> GetByRuleIdsAsync(IEnumerable<int> ruleIds) =>
                Task.FromResult<IEnumerable<Comment>>(db.Comments.Where(c => ruleIds.Contains(c.RuleId)).Select(Copy).ToList());

            /// <summary>
            /// Sets the new id on the given comment, stores a copy, and returns the caller's own
            /// object rather than the stored one.
            /// </summary>
            public Task<Comment> InsertAsync(Comment comment)
            {
                comment.Id = db.NextId();
                db.Comments.Add(Copy(comment));
                return Task.FromResult(comment);
            }

            /// <summary>
            /// Only Body is taken from the argument; Single throws when no stored comment has that
            /// id, so callers must check that the comment exists first.
            /// </summary>
            public Task UpdateAsync(Comment comment)
            {
                db.Comments.Single(c => c.Id == comment.Id).Body = comment.Body;
                return Task.CompletedTask;
            }
        }

        private sealed class CalculationResultRepository(InMemoryRebates db) : ICalculationResultRepository
        {
            /// <summary>
            /// Deleting posted transactions drops the rule id from the set, so later checks for
            /// that rule report none.
            /// </summary>
            public Task DeletePostedTransactionsByRuleIdAsync(int ruleId) => Task.FromResult(db.RulesWithPostedTransactions.Remove(ruleId));
            /// <summary>
            /// Unposted transactions are not tracked: deleting them does nothing and the existence
            /// check reports false for every id.
            /// </summary>
            public Task DeleteUnpostedTransactionsByRuleIdAsync(int ruleId) => Task.CompletedTask;
            /// <summary>
            /// Every requested id gets an entry, true only when it is in
            /// RulesWithPostedTransactions; a repeated id in the input makes ToDictionary throw.
            /// </summary>
            public Task<IDictionary<int, bool>> GetPostedTransactionsExistByRuleIdsAsync(IEnumerable<int> ruleIds) =>
                Task.FromResult<IDictionary<int, bool>>(ruleIds.ToDictionary(id => id, id => db.RulesWithPostedTransactions.Contains(id)));
            public Task<bool> GetTransactionsExistForBracketAsync(int bracketId) => Task.FromResult(db.BracketsWithTransactions.Contains(bracketId));
            public Task<IDictionary<int, bool>> GetUnpostedTransactionsExistByRuleIdsAsync(IEnumerable<int> ruleIds) =>
                Task.FromResult<IDictionary<int, bool>>(ruleIds.ToDictionary(id => id, _ => false));
        }

        private sealed class OtherRepositories(InMemoryRebates db) : IAttachmentRepository, ICalculationRepository, ICalculationLogRepository, IAuditLogRepository
        {
            /// <summary>
            /// Attachments and calculations are not stored, so deletes complete at once, lookups
            /// find nothing and no unposted calculation id is ever returned.
            /// </summary>
            public Task DeleteByRuleIdAsync(int ruleId) => Task.CompletedTask;
            public Task<IEnumerable<Attachment>> GetByRuleIdAsync(int ruleId) => Task.FromResult(Enumerable.Empty<Attachment>());
            public Task DeleteAssociationsToRuleAsync(int ruleId) => Task.CompletedTask;
            public Task<bool> GetCalculationRuleResultsExistForCalculationIdAsync(int calculationId) => Task.FromResult(false);
            public Task<int?> GetLatestUnpostedCalculationIdByRuleIdAsync(int ruleId) => Task.FromResult<int?>(null);
            public Task SoftDeleteLatestUnpostedCalculationForRuleIdAsync(int ruleId, string username) => Task.CompletedTask;
            public Task SoftDeleteLatestUnpostedCalculationRuleResultForRuleIdAsync(int ruleId, string username) => Task.CompletedTask;
            /// <summary>
            /// Returns the stored audit row itself, not a copy, or null when no row has that ID.
            /// </summary>
            public Task<AuditLog> GetByIdAsync(int auditId) => Task.FromResult(db.AuditLogs.FirstOrDefault(a => a.ID == auditId));

            /// <summary>
            /// The ID is set on the caller's object and that same object is stored, so any later
            /// change to it shows in AuditLogs.
            /// </summary>
            public Task<int> InsertAsync(AuditLog auditLog)
            {
                auditLog.ID = db.NextId();
                db.AuditLogs.Add(auditLog);
                return Task.FromResult(auditLog.ID);
            }
        }
    }
}
