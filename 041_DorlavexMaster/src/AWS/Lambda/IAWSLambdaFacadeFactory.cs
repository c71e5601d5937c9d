/*
 * Supplies an IAWSLambdaFacade through a Get call that takes no arguments.
 */
namespace Dorlavex.Master.AWS.Lambda;

public interface IAWSLambdaFacadeFactory
{
    public IAWSLambdaFacade Get();
}
