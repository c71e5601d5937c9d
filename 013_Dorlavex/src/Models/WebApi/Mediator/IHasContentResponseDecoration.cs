/*
 * Exposes a read-only ContentResponseDecoration for a mediator response.
 */
namespace Dorlavex.Models.WebApi.Mediator
{
    public interface IHasContentResponseDecoration
    {
        ContentResponseDecoration Decoration { get; }
    }
}
