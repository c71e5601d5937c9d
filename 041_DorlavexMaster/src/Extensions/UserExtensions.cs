/*
 * Display name is the trimmed Name, or the trimmed Username when Name is null or whitespace.
 */
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Extensions
{
    public static class UserExtensions
    {
        public static string DisplayName(this IUserModel user) 
            => string.IsNullOrWhiteSpace(user.Name) ? user.Username.Trim() : user.Name.Trim();
    }
}
