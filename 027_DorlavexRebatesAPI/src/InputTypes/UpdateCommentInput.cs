using GraphQL.Types;


namespace Dorlavex.Rebates.API.InputTypes
{
    /// <summary>
    /// A change to one comment: its id and new body. Parses straight into a domain Comment.
    /// </summary>
    public class UpdateCommentInput : InputObjectGraphType<Domain.Entities.Comment>
    {
        public UpdateCommentInput()
        {
            Field<NonNullGraphType<IntGraphType>>("Id");
            Field<StringGraphType>("Body");
        }
    }
}
