/*
 * Moves data from one EFUser to another; with no access modifier, the interface is internal.
 */
using Dorlavex.Master.Entities;

namespace Dorlavex.Master.Contexts
{
    interface IUserTransferrable
    {
        void Transfer(EFUser fromUser, EFUser toUser);
    }
}
