/*
 * Declares the contract for an asynchronous handler that takes a batch of rule patches, each
 * carrying an id, and returns rules with nested error lists.
 */
using Dorlavex.Rebates.Domain.CQS;
using Dorlavex.Rebates.Domain.Entities;
using System.Collections.Generic;

namespace Dorlavex.Rebates.Domain.CommandHandlers
{
    public interface IPatchRules : IAsyncCommandHandler<PatchRulesCommand, PatchRulesResult>
    {
    }

    /// <summary>
    /// Errors nests lists, so the outer list can hold several errors per entry.
    /// </summary>
    public sealed record PatchRulesResult(IList<Rule> Rules, IList<IList<Error>> Errors);
    public class PatchRulesCommand
    {
        public PatchRulesCommand(IList<RulePatch> patches)
        {
            // The caller's list is kept by reference without a null check.
            Patches = patches;
        }

        public IList<RulePatch> Patches { get; }
    }

    public class RulePatch : IHasId
    {
        /// <summary>
        /// Arguments are stored as given; Rule holds untyped values keyed by string.
        /// </summary>
        public RulePatch(int id, IDictionary<string, object> rule, IEnumerable<string> groups, BracketsBuilder bracketsBuilder, IEnumerable<Restriction> inclusions, IEnumerable<Restriction> exclusions)
        {
            Rule = rule;
            Groups = groups;
            Id = id;
            BracketsBuilder = bracketsBuilder;
            Inclusions = inclusions;
            Exclusions = exclusions;
        }

        public BracketsBuilder BracketsBuilder { get; }

        public IEnumerable<Restriction> Exclusions { get; }

        public IEnumerable<string> Groups { get; }

        public int Id { get; }

        public IEnumerable<Restriction> Inclusions { get; }

        public IDictionary<string, object> Rule { get; }
    }
}
