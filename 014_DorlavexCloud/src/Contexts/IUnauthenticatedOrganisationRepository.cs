using System;
using Dorlavex.Cloud.Entities;

namespace Dorlavex.Cloud.Contexts
{
    /// <summary>
    /// Looks up organisations without any authorisation check, so OrganisationAuthoriser can read
    /// an organisation's group before deciding access. Get* methods throw when nothing matches;
    /// Find* methods return null.
    /// </summary>
    public interface IUnauthenticatedOrganisationRepository
    {
        /// <summary>
        /// Finds the organisation with the given id.
        /// </summary>
        /// <exception cref="NoDataFoundException"></exception>
        Organisation GetEntityById(Nullable<int> id);

        /// <summary>
        /// Find the organisation with the given id; null if not found.
        /// </summary>
        Organisation FindEntityById(Nullable<int> id);

        /// <summary>
        /// Find the organisation with the given subdomain; null if not found.
        /// </summary>
        Organisation FindEntityBySubdomain(string subdomain);

        /// <summary>
        /// Gets the organisation with the given subdomain; throws error if not found.
        /// </summary>
        /// <exception cref="NoDataFoundException"></exception>
        Organisation GetEntityBySubdomain(string subdomain);

        /// <summary>
        /// Gets the organisation with the given name; throws error if not found.
        /// </summary>
        /// <exception cref="NoDataFoundException"></exception>
        Organisation GetEntityByName(string name);
    }
}
