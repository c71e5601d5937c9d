/*
 * Create, read, update and delete for Presentation models, a per-user listing, and
 * TransferModifiedBy, which takes a source and a target UserId.
 */
using Dorlavex.Identity;
using Dorlavex.Master.Models;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts
{
    public interface IPresentationContext
    {
        void Create(Presentation model);

        void Delete(int id);
        
        IEnumerable<Presentation> GetAllForUser(int userId);

        Presentation GetByID(int id);

        void Update(Presentation model);

        void TransferModifiedBy(UserId fromUserId, UserId toUserId);
    }
}
