/*
 * Stores presentation widgets and reads them back by ID, all together, or by slide, using the
 * shared entity mapping from EntityContext. Create and Update validate the model first and throw
 * NotValidException before anything is written.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.Exceptions;
using Shared.Validation;

namespace Dorlavex.Master.Contexts;

public class PresentationWidgetContext : EntityContext<PresentationWidget, EFPresentationWidget>, IPresentationWidgetContext
{
    public PresentationWidgetContext(IMasterEntities masterEntities) : base(masterEntities)
    {
        MasterEntities = masterEntities;
    }

    private IMasterEntities MasterEntities { get; }

    public void Create(PresentationWidget model)
    {
        this.Validate(model);

        var presentationWidget = new EFPresentationWidget();
        // Validation has already passed, so an invalid model never reaches the set.
        this.MapModelToEntity(model, presentationWidget);

        this.MasterEntities.EFPresentationWidgets.Add(presentationWidget);
        this.MasterEntities.SaveChanges();

        model.ID = presentationWidget.ID;
    }

    public void Delete(int id)
    {
        var presentationWidget = this.GetEntityByID(id);

        this.MasterEntities.EFPresentationWidgets.Remove(presentationWidget);
        this.MasterEntities.SaveChanges();
    }

    public IEnumerable<PresentationWidget> GetAll()
    {
        // The whole table is loaded into memory before mapping.
        var presentationWidgets = this.MasterEntities.EFPresentationWidgets.ToList();

        return this.CreateModelsFromEntities(presentationWidgets);
    }

    public IEnumerable<PresentationWidget> GetAllForSlide(int slideID)
    {
        // The slide filter runs in the query, so only matching rows are loaded.
        var presentationWidgets =
            this.MasterEntities.EFPresentationWidgets.Where(pw => pw.SlideID == slideID)
                .ToList();

        return this.CreateModelsFromEntities(presentationWidgets);
    }

    public PresentationWidget GetByID(int id)
    {
        var presentationWidget = this.GetEntityByID(id);

        return this.CreateModelFromEntity(presentationWidget);
    }

    /// <summary>
    /// The existing row is loaded by the model's ID and overwritten field by field, so that ID must
    /// belong to a stored widget.
    /// </summary>
    public void Update(PresentationWidget model)
    {
        this.Validate(model);

        var presentationWidget = this.GetEntityByID(model.ID);
        this.MapModelToEntity(model, presentationWidget);
        this.MasterEntities.SaveChanges();
    }

    private void Validate(PresentationWidget model)
    {
        // Only the model's own validation rules apply; there is no cross-row check here.
        var messages = ValidateModel(model);

        if (messages.Any())
        {
            throw new NotValidException(new Report("PresentationWidget", model.ID.ToString(), messages));
        }
    }
}
