/*
 * Lambda parameters whose constructor sets the verb to the get-status constant.
 */
namespace Dorlavex.EventHandlers.DatabaseBuildStarted
{
    public class GetStatusParameters : AbstractLambdaParameters
    {
        public GetStatusParameters() : base(GET_STATUS)
        {
        }
    }
}
