/*
 * Lets a context act on a given EFUser when that user's data is purged; ISubscribeContext
 * implements it.
 */
using Dorlavex.Master.Entities;

namespace Dorlavex.Master.Contexts
{
    public interface IUserPurgeable
    {
        void PurgeForUser(EFUser user);
    }
}
