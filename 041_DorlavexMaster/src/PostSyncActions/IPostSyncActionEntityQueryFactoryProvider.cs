/*
 * Hands out an entity query factory for any class type T.
 */
using Shared.ContextHelpers;

namespace Dorlavex.Master.PostSyncActions
{
    public interface IPostSyncActionEntityQueryFactoryProvider
    {
        IEntityQueryFactory<T> ForEntity<T>() where T : class;
    }
}
