/*
 * Carries the unpaged total reported alongside a paged collection.
 */
namespace Dorlavex.Models.WebApi.Mediator
{
    public class ContentResponseDecoration
    {
        public int TotalCount { get; set; }
    }
}
