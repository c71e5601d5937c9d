/*
 * Parses a rule patch input, which has all the CreateRuleInput fields plus a required Id, and
 * produces a RulePatch instead of a built rule.
 */
using System.Collections.Generic;

using GraphQL.Types;

using Dorlavex.Rebates.Domain.CommandHandlers;
using Dorlavex.Rebates.Domain.Patching;


namespace Dorlavex.Rebates.API.InputTypes
{
    public sealed class PatchRuleInput
        : CreateRuleInput
    {
        private const string IdField = "Id";

        public PatchRuleInput()
            : base()
        {
            Field<NonNullGraphType<IntGraphType>>(IdField);
        }


        public override object ParseDictionary(IDictionary<string, object> dictionary)
        {
            // Id is removed first so it stays out of the patch dictionary; the schema marks it
            // non-null.
            var ruleId = dictionary.GetAndRemoveEntry<int>(IdField);

            var groups = RuleAndRelatedShared.ExtractGroups(dictionary);

            var brackets = RuleAndRelatedShared.ExtractBrackets(dictionary);

            var inclusions = RuleAndRelatedShared.ExtractInclusions(dictionary);

            var exclusions = RuleAndRelatedShared.ExtractExclusions(dictionary);

            MapFields(dictionary);
            
            // The mapped dictionary itself becomes the patch, so it carries only the fields the
            // client sent.
            return new RulePatch(ruleId, dictionary, groups, brackets, inclusions, exclusions);
        }
    }
}
