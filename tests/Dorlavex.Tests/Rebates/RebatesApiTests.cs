/*
 * Tests that run GraphQL documents against RebatesSchema. The schema is resolved from an Autofac
 * container built from the API registrations plus the in-memory store. Each test seeds _db, runs a
 * query or mutation through ExecuteAsync, and then checks both the returned data and the store.
 * ExecuteAsync builds and disposes a new container on every call, so _db is the only state a test
 * shares between its seeding, its executions and its assertions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Dorlavex.Rebates.API;
using Dorlavex.Rebates.Domain.Entities;
using GraphQL;
using GraphQL.DataLoader;
using GraphQL.Execution;
using Xunit;

namespace Dorlavex.Tests.Rebates
{
    /// <summary>
    /// The GraphQL schema of the rebates API, joined to the domain handlers and in-memory
    /// repositories in one container as the web application joins them.
    /// </summary>
    public class RebatesApiTests
    {
        /// <summary>
        /// xUnit creates a new test class instance for each test, so each test starts with an empty
        /// store.
        /// </summary>
        private readonly InMemoryRebates _db = new();

        [Fact]
        public async Task Projects_query_returns_rules_with_their_brackets()
        {
            var rule = _db.AddRule("Alpha");
            _db.Brackets.Add(new Bracket { Id = 1, RuleId = rule.Id, AmountFrom = 0, Percentage = 2.5m });

            var data = await ExecuteAsync("{ projects { id name rules { id name cumulativePeriod brackets { percentage } } } }");

            // Data comes back as nested dictionaries and lists, so each level is cast before
            // asserting.
            var project = (IDictionary<string, object>)Assert.Single((IEnumerable<object>)data["projects"]);
            Assert.Equal("Project", project["name"]);
            var rules = ((IEnumerable<object>)project["rules"]).Cast<IDictionary<string, object>>().ToList();
            Assert.Equal("Alpha", Assert.Single(rules)["name"]);
            Assert.NotNull(rules[0]["cumulativePeriod"]);
            Assert.Equal(2.5m, ((IDictionary<string, object>)Assert.Single((IEnumerable<object>)rules[0]["brackets"]))["percentage"]);
        }

        [Fact]
        public async Task Rules_delete_mutation_reports_posted_transactions_as_an_error_code()
        {
            var rule = _db.AddRule("Posted");
            _db.RulesWithPostedTransactions.Add(rule.Id);

            var data = await ExecuteAsync($"mutation {{ rulesDelete(ids: [{rule.Id}]) {{ success errors {{ code id }} }} }}");

            var result = (IDictionary<string, object>)data["rulesDelete"];
            // The delete reports failure and leaves the rule in the store, as the last assertion
            // checks.
            Assert.Equal(false, result["success"]);
            // The errors field holds a single entry, which itself holds a single error.
            var error = (IDictionary<string, object>)Assert.Single((IEnumerable<object>)Assert.Single((IEnumerable<object>)result["errors"]));
            Assert.Equal(nameof(ErrorCode.CANNOT_DELETE_REBATE_HAS_POSTED_TRANSACTIONS), error["code"]);
            Assert.True(_db.Rules.ContainsKey(rule.Id));
        }

        [Fact]
        public async Task Rule_mutations_read_their_input_objects()
        {
            var rule = _db.AddRule("Alpha");

            // Both mutations run in one document: the nested cloneRules and the rulesPatch with
            // enum and date inputs.
            var data = await ExecuteAsync(
                $"mutation {{ rules {{ cloneRules(ruleIds: {{ ruleIds: [{rule.Id}] }}) {{ name }} }} " +
                $"rulesPatch(patches: [{{ id: {rule.Id}, name: \"Renamed\", status: ACTIVE, cumulativePeriod: QUARTER, cumulativePeriodStart: \"2024-01-01\" }}]) {{ rules {{ name status cumulativePeriod }} errors {{ code }} }} }}");

            var clone = (IDictionary<string, object>)Assert.Single((IEnumerable<object>)((IDictionary<string, object>)data["rules"])["cloneRules"]);
            // The clone is named after the source rule with " 1" appended.
            Assert.Equal("Alpha 1", clone["name"]);
            // The patch status ACTIVE sets IsActive, and QUARTER maps to
            // BracketPeriodType.Quarter.
            Assert.True(_db.Rules[rule.Id].IsActive);
            Assert.Equal(BracketPeriodType.Quarter, _db.Rules[rule.Id].BracketPeriod);
            Assert.Equal("Renamed", _db.Rules[rule.Id].Name);
        }

        private async Task<IDictionary<string, object>> ExecuteAsync(string query)
        {
            var builder = new ContainerBuilder();
            builder.RegisterRebatesApiComponents();
            using var container = _db.BuildContainer(builder);
            using var scope = container.BeginLifetimeScope();

            var result = await new DocumentExecuter().ExecuteAsync(options =>
            {
                options.Schema = scope.Resolve<RebatesSchema>();
                options.Query = query;
                // This listener dispatches pending data loader batches while the document
                // executes, so fields served by data loaders get resolved.
                options.Listeners.Add(scope.Resolve<DataLoaderDocumentListener>());
            });

            // The failure message joins every error message and its inner exception, so resolver
            // failures show in the test output.
            Assert.True(result.Errors == null, string.Join("\n", result.Errors?.Select(e => e.Message + " " + e.InnerException) ?? Enumerable.Empty<string>()));
            // ToValue turns the execution tree into the plain dictionaries and lists that the
            // tests cast.
            return (IDictionary<string, object>)((ExecutionNode)result.Data).ToValue();
        }
    }
}
