/*
 * Sends the account timeout email described by a config object.
 */
namespace Dorlavex.UserEmails
{
    public interface ISendAccountTimeoutEmail
    {
        void Send(SendAccountTimeoutEmailConfig config);
    }
}
