/*
 * Two sign-in failure causes: an invalid user or an incorrect password.
 */
namespace Dorlavex.Loggers.Security
{
    public enum FailureReason
    {
        InvalidUser,
        IncorrectPassword,
    }
}
