/*
 * GraphQL input for one restriction, given as an optional dimension and code pair.
 */
using GraphQL.Types;


namespace Dorlavex.Rebates.API.InputTypes
{
    public class RestrictionInput : InputObjectGraphType
    {
        public RestrictionInput()
        {
            Field<StringGraphType>("BasedOnCode");
            Field<StringGraphType>("BasedOnDimension");
        }
    }
}
