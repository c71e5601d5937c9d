using GraphQL.Types;


namespace Dorlavex.Rebates.API.InputTypes
{
    /// <summary>
    /// A change to one comment: its id and new body. Like CommentInput, it is read as a domain
    /// Comment, whose properties share the field names.
    /// </summary>
    public class UpdateCommentInput : InputObjectGraphType
    {
        public UpdateCommentInput()
        {
            Field<NonNullGraphType<IntGraphType>>("Id");
            Field<StringGraphType>("Body");
        }
    }
}
