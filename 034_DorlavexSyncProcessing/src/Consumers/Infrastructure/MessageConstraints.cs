/*
 * A shared 1000-character limit for string properties in messages.
 */
namespace Dorlavex.Sync.Processing.Consumers.Infrastructure
{
    public static class MessageConstraints
    {
        public const int STRING_PROPERTY_MAX_LENGTH = 1000;
    }
}
