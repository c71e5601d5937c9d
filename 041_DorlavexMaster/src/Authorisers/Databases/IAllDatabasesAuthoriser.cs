/*
 * Declares one authorisation check over all databases, selected by the Action type imported
 * through the using static directive.
 */
using Shared;
using static Dorlavex.Master.Authorisers.Databases.AllDatabasesAuthoriser;

namespace Dorlavex.Master.Authorisers.Databases
{
    internal interface IAllDatabasesAuthoriser
    {
        void Authorise(Action action);
    }
}
