/*
 * Stores presentations that belong to an owner and reads them back by ID or by owner. Create and
 * Update both go through Validate, which adds a NOT_UNIQUE message when the same owner already has
 * another presentation with that name. Create also rejects an OwnerID of 0. The user-transfer path
 * moves ModifiedByID from one user to another, but only on presentations that the first user does
 * not own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Identity;
using Dorlavex.Master.Contexts.Internal.Interfaces;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.SharedModels;
using Shared.Exceptions;
using Shared.Validation;

namespace Dorlavex.Master.Contexts;

internal class PresentationContext : EntityContext<Presentation, EFPresentation>, IInternalPresentationContext, IPresentationContext, IUserTransferrable
{
    public PresentationContext(IMasterEntities masterEntities, IAuthorisationRequestor authorisationRequestor) : base(masterEntities)
    {
        MasterEntities = masterEntities;
        AuthorisationRequestor = authorisationRequestor;
    }

    private IMasterEntities MasterEntities { get; }

    private IAuthorisationRequestor AuthorisationRequestor { get; }

    /// <summary>
    /// An OwnerID of 0 means no owner has been set. Only Create calls this check; Update does not.
    /// </summary>
    private void AuthoriseSetOwner(Presentation model)
    {
        if (model.OwnerID == 0)
        {
            throw new NotAuthorisedException();
        }
    }

    public void Create(Presentation model)
    {
        AuthoriseSetOwner(model);

        this.Validate(model);

        var presentation = new EFPresentation();
        this.MapModelToEntity(model, presentation);

        this.MasterEntities.EFPresentations.Add(presentation);
        this.MasterEntities.SaveChanges();

        // The generated ID is copied back so the caller can address the new row.
        model.ID = presentation.ID;
    }

    public void Delete(int id)
    {
        var presentation = this.GetEntityByID(id);

        this.MasterEntities.EFPresentations.Remove(presentation);
        this.MasterEntities.SaveChanges();
    }

    public IEnumerable<Presentation> GetAllForUser(int userId)
    {
        var presentations = this.MasterEntities.EFPresentations.Where(
            p => p.OwnerID == userId
        );

        return this.CreateModelsFromEntities(presentations);
    }

    public Presentation GetByID(int id)
    {
        var presentation = this.GetEntityByID(id);

        return this.CreateModelFromEntity(presentation);
    }

    public void Update(Presentation model)
    {
        this.Validate(model);

        var presentation = this.GetEntityByID(model.ID);
        this.MapModelToEntity(model, presentation);
        this.MasterEntities.SaveChanges();
    }

    public void TransferModifiedBy(UserId fromUserId, UserId toUserId)
    {
        // Presentations owned by fromUser are skipped; only other owners' presentations last
        // modified by fromUser are reassigned. ModifiedOn uses DateTime.UtcNow directly, and all
        // changes are saved with a single SaveChanges call after the loop.
        foreach (var p in MasterEntities.EFPresentations.Where(p => p.OwnerID != fromUserId.Value && p.ModifiedByID == fromUserId.Value))
        {
            p.ModifiedByID = toUserId.Value;
            p.ModifiedOn = DateTime.UtcNow;
        }

        MasterEntities.SaveChanges();
    }

    /// <summary>
    /// The user entities are converted to UserId values, and the work is handed to
    /// TransferModifiedBy.
    /// </summary>
    public void Transfer(EFUser fromUser, EFUser toUser)
    {
        TransferModifiedBy(UserId.From(fromUser.ID), UserId.From(toUser.ID));
    }

    private void Validate(Presentation model)
    {
        var messages = ValidateModel(model);

        // Excluding the model's own ID lets an update keep its name. Example: if owner 7 already
        // has "Q1", another "Q1" for owner 7 fails, while "Q1" for owner 8 passes.
        if (this.MasterEntities.EFPresentations.Any(d => d.ID != model.ID && d.OwnerID == model.OwnerID && d.Name == model.Name))
        {
            messages.Add(new Message("Name", "NOT_UNIQUE"));
        }

        if (messages.Any())
        {
            throw new NotValidException(new Report("Presentation", model.ID.ToString(), messages));
        }
    }
}
