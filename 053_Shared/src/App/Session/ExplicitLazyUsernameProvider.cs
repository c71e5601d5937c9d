using System;

namespace Shared.App.Session
{
    /// <summary>
    /// A username read from the given function at each call, so a later change of the name is seen.
    /// </summary>
    public class ExplicitLazyUsernameProvider : IUsernameProvider
    {
        private readonly Func<string> _username;

        public ExplicitLazyUsernameProvider(Func<string> username)
        {
            _username = username;
        }

        public string Username => _username();
    }
}
