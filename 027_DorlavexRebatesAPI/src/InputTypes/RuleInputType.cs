using System.Collections.Generic;

using GraphQL.Types;


namespace Dorlavex.Rebates.API.InputTypes
{
    /// <summary>
    /// Names one rule. Read with GetArgument, which fills the properties from the fields of the same name.
    /// </summary>
    public class RuleInputType
        : InputObjectGraphType
    {
        public int RuleId
        {
            get;
            set;
        }

        public RuleInputType()
        {
            Field<NonNullGraphType<IntGraphType>>("RuleId");
        }
    }
}
