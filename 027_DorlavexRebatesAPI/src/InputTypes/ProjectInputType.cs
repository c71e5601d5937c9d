/*
 * Declares a GraphQL input object with a single required integer ProjectId field.
 */
using GraphQL.Types;


namespace Dorlavex.Rebates.API.InputTypes
{
    public class ProjectInputType
        : InputObjectGraphType
    {
        public int ProjectId
        {
            get;
            set;
        }

        public ProjectInputType()
        {
            Field<NonNullGraphType<IntGraphType>>("ProjectId");
        }
    }
}
