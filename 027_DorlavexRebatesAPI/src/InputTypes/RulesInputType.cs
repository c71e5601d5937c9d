using System.Collections.Generic;

using GraphQL.Types;


namespace Dorlavex.Rebates.API.InputTypes
{
    /// <summary>
    /// Names the rules to act on. Read with GetArgument, which fills the properties from the fields of the same name.
    /// </summary>
    public class RulesInputType
        : InputObjectGraphType
    {
        public IEnumerable<int> RuleIds
        {
            get;
            set;
        }

        public RulesInputType()
        {
            Field<NonNullGraphType<ListGraphType<NonNullGraphType<IntGraphType>>>>("RuleIds");
        }
    }
}
