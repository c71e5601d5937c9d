namespace Shared.Validation
{
    /// <summary>
    /// Message keys as text, for the Message(property, value) constructor. The same keys as
    /// <see cref="MessageType"/>.
    /// </summary>
    public static class MessageCode
    {
        public const string INVALID_VALUE = nameof(MessageType.INVALID_VALUE);
        public const string REQUIRED_PROPERTY = nameof(MessageType.REQUIRED_PROPERTY);
        public const string NOT_UNIQUE = nameof(MessageType.NOT_UNIQUE);
    }
}
