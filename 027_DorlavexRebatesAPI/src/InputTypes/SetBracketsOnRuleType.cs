using System.Collections.Generic;

using GraphQL.Types;


namespace Dorlavex.Rebates.API.InputTypes
{
    /// <summary>
    /// The complete new set of brackets for one rule. Read with GetArgument, which fills the properties from the fields of the same name.
    /// </summary>
    public class SetBracketsOnRuleType
        : InputObjectGraphType
    {
        public IEnumerable<Domain.Entities.BracketInput> Brackets
        {
            get;
            set;
        }

        public int RuleId
        {
            get;
            set;
        }

        public SetBracketsOnRuleType()
        {
            Field<NonNullGraphType<IntGraphType>>("RuleId");
            Field<NonNullGraphType<ListGraphType<NonNullGraphType<BracketInput>>>>("Brackets");
        }
    }
}
