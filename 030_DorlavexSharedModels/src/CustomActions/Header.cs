/*
 * Settable IHeader implementation for entries in ApiDataRequest.Headers.
 */
namespace Dorlavex.SharedModels.CustomActions
{
    public class Header : IHeader
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
