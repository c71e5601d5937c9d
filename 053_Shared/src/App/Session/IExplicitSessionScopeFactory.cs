using Autofac;

namespace Shared.App.Session
{
    /// <summary>
    /// Opens a lifetime scope for a session outside a web request (background jobs, queue consumers):
    /// everything resolved from it reads and writes the given subdomain's data, acting as the given user.
    /// The caller disposes the scope.
    /// </summary>
    public interface IExplicitSessionScopeFactory
    {
        ILifetimeScope CreateNewScope(string subdomain, string username = null);
    }
}
