using System.Collections.Generic;

using GraphQL.Types;


namespace Dorlavex.Rebates.API.InputTypes
{
    /// <summary>
    /// The complete new set of inclusions or exclusions for one rule. Read with GetArgument, which fills the properties from the fields of the same name.
    /// </summary>
    public class SetRestrictionsOnRuleType
        : InputObjectGraphType
    {
        public IEnumerable<Domain.Entities.Restriction> Restrictions
        {
            get;
            set;
        }

        public int RuleId
        {
            get;
            set;
        }

        public SetRestrictionsOnRuleType()
        {
            Field<NonNullGraphType<IntGraphType>>("RuleId");
            Field<NonNullGraphType<ListGraphType<NonNullGraphType<RestrictionInput>>>>("Restrictions");
        }
    }
}
