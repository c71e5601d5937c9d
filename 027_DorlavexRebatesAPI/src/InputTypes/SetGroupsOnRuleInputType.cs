using System.Collections.Generic;

using GraphQL.Types;


namespace Dorlavex.Rebates.API.InputTypes
{
    /// <summary>
    /// The complete new set of group names for one rule. Read with GetArgument, which fills the properties from the fields of the same name.
    /// </summary>
    public class SetGroupsOnRuleInputType
        : InputObjectGraphType
    {
        public IEnumerable<string> GroupNames
        {
            get;
            set;
        }

        public int RuleId
        {
            get;
            set;
        }

        public SetGroupsOnRuleInputType()
        {
            Field<NonNullGraphType<IntGraphType>>("RuleId");
            Field<NonNullGraphType<ListGraphType<NonNullGraphType<StringGraphType>>>>("GroupNames");
        }
    }
}
