using Shared.EF.Context;

namespace Dorlavex.Cloud.Contexts
{
    /// <summary>
    /// Base for the cloud contexts: passes the database context to EntityContext and keeps the
    /// owning CloudContext so subclasses can reach sibling contexts.
    /// </summary>
    public abstract class CloudEntityContext<ModelType, EntityType> : EntityContext<ModelType, EntityType> where EntityType : class
    {
        protected CloudEntityContext(CloudContext cloud, IDbContext dbContext)
            : base(dbContext)
        {
            Cloud = cloud;
        }

        protected CloudContext Cloud { get; }
    }
}
