/*
 * Base for entity contexts in the master area: it hands the database context to the shared
 * EntityContext, and it keeps the master context and authorisation requestor so subclasses can
 * reach sibling contexts and check privileges.
 */
using Dorlavex.Master.Entities;
using Dorlavex.SharedModels;
using Shared.EF.Context;

namespace Dorlavex.Master.Contexts
{
    public abstract class MasterEntityContext<ModelType, EntityType> : EntityContext<ModelType, EntityType>
        where EntityType: class
    {
        protected MasterEntityContext(MasterContext master, IDbContext dbContext, 
            IAuthorisationRequestor authorisationUser) 
            : base(dbContext)
        {
            Master = master;
            AuthorisationUser = authorisationUser;
        }

        protected MasterContext Master { get; }

        protected IAuthorisationRequestor AuthorisationUser { get; }
    }
}
