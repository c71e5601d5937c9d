/*
 * Holds the server, port, credential, sender and reply-to settings that the message factory and
 * the sender read. HasFromDetails, HasReplyToDetails and IsValid are read-only flags.
 */
namespace Shared.Email
{
    public interface ISmtpSettings
    {
        string FromAddress { get; set; }
        string FromName { get; set; }
        bool HasFromDetails { get; }
        bool HasReplyToDetails { get; }
        bool IsValid { get; }
        string Password { get; set; }
        /// <summary>
        /// Nullable, but both send paths read Port.Value, so it must be set before any send.
        /// </summary>
        int? Port { get; set; }
        string ReplyToAddress { get; }
        string ReplyToName { get; }

        /// <summary>
        /// fully qualified host name or ip address
        /// </summary>
        string Server { get; set; }

        bool Ssl { get; set; }
        bool UseLegacySmtpLibrary { get; set; }
        string Username { get; set; }
    }
}
