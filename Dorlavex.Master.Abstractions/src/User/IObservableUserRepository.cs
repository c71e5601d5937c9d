using CSharpFunctionalExtensions;
using Dorlavex.Identity;

namespace Dorlavex.Master.Abstractions.User
{
    /// <summary>
    /// Names of users as others see them (display name, else user name).
    /// </summary>
    public interface IObservableUserRepository
    {
        Result<string> GetDisplayNameOrUserName(UserId userId);
    }
}
