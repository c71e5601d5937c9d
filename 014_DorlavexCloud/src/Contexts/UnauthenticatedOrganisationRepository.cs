/*
 * Looks up organisations straight from the entity set with no permission check, for code that runs
 * before a user is known. The Find methods return null when nothing matches and the Get methods
 * turn that null into NotFoundException. Subdomain and name comparisons ignore case, and the Find
 * methods skip rows marked IsDeleted.
 */
using System.Data.Entity;
using System.Linq;
using Dorlavex.Cloud.Entities;
using Shared.ContextHelpers;
using Shared.Exceptions;

namespace Dorlavex.Cloud.Contexts
{
    internal class UnauthenticatedOrganisationRepository : IUnauthenticatedOrganisationRepository
    {
        internal UnauthenticatedOrganisationRepository(ICloudEntities cloudEntities)
        {
            CloudEntities = cloudEntities;
        }

        private ICloudEntities CloudEntities { get; }

        public Organisation GetEntityById(int? id)
        {
            // Unlike the other lookups, this goes through FindOrThrowNotFound and adds no
            // IsDeleted filter of its own.
            return CloudEntities.Organisations.FindOrThrowNotFound(id);
        }

        public Organisation FindEntityById(int? id)
        {
            return CloudEntities.Organisations.SingleOrDefault(o => o.ID == id && !o.IsDeleted);
        }

        public Organisation FindEntityBySubdomain(string subdomain)
        {
            // Both sides are lower-cased, so "Acme" and "ACME" resolve to the same organisation;
            // SingleOrDefault throws if more than one undeleted row matches.
            return CloudEntities.Organisations.SingleOrDefault(o => o.Subdomain.ToLower() == subdomain.ToLower() && !o.IsDeleted);
        }

        public Organisation GetEntityBySubdomain(string subdomain)
        {
            var entity = FindEntityBySubdomain(subdomain);
            if (entity == null)
            {
                throw new NotFoundException(typeof(Models.Organisation));
            }

            return entity;
        }

        private Organisation FindEntityByName(string name)
        {
            return CloudEntities.Organisations.SingleOrDefault(o => o.Name.ToLower() == name.ToLower() && !o.IsDeleted);
        }

        public Organisation GetEntityByName(string name)
        {
            var entity = FindEntityByName(name);
            if (entity == null)
            {
                throw new NotFoundException(typeof(Models.Organisation));
            }

            return entity;
        }
    }
}
