/*
 * GraphQL input object for a comment that requires an integer rule id and a string body.
 */
using GraphQL.Types;


namespace Dorlavex.Rebates.API.InputTypes
{
    public class CommentInput : InputObjectGraphType
    {
        public CommentInput()
        {
            Field<NonNullGraphType<IntGraphType>>("RuleId");
            Field<NonNullGraphType<StringGraphType>>("Body");
        }
    }
}
