namespace Shared.Validation
{
    /// <summary>
    /// Message keys shared by validators. The name is the text a <see cref="Message"/> carries, so
    /// a client can translate it.
    /// </summary>
    public enum MessageType
    {
        INVALID_VALUE,
        REQUIRED_PROPERTY,
        NOT_UNIQUE
    }
}
