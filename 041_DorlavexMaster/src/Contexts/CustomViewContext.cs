using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.ContextHelpers;
using Shared.Exceptions;
using Shared.Validation;
using CustomView = Dorlavex.Master.Models.CustomView;

namespace Dorlavex.Master.Contexts;

/// <summary>
/// Stores saved custom views. Names must be unique per owner, which is enforced on Create and Update.
/// </summary>
public class CustomViewContext : EntityContext<CustomView, Entities.CustomView>, ICustomViewContext
{
    public CustomViewContext(IMasterEntities masterEntities)
        : base(masterEntities)
    {
        MasterEntities = masterEntities;
    }

    private IMasterEntities MasterEntities { get; }

    /// <summary>
    /// Create calls Validate, so a new view cannot share a name with another view of the same
    /// owner.
    /// </summary>
    public void Create(CustomView model)
    {
        Validate(model);
        var entity = new Entities.CustomView();
        MapModelToEntity(model, entity);

        MasterEntities.CustomViews.Add(entity);
        MasterEntities.SaveChanges();

        // Update the given object ID with the ID of the object as saved to the database.
        model.ID = entity.ID;
    }

    public void Delete(int id)
    {
        var entity = GetEntityByID(id);
        MasterEntities.CustomViews.Remove(entity);
        MasterEntities.SaveChanges();
    }

    public IEnumerable<CustomView> GetAllByDatabaseAndDimension(int databaseID, string dimension)
    {
        var customViews = MasterEntities.CustomViews.Where(d => d.DatabaseID == databaseID && d.Dimension == dimension).ToList();

        // ToList runs the query once here; the returned sequence maps the entities lazily.
        return customViews.Select(CreateModelFromEntity);
    }

    public CustomView GetByID(int id)
    {
        var entity = GetEntityByID(id);

        return CreateModelFromEntity(entity);
    }

    public void Update(CustomView model)
    {
        Validate(model);
        var entity = GetEntityByID(model.ID);

        MapModelToEntity(model, entity);

        MasterEntities.SaveChanges();
    }

    private void Validate(CustomView model)
    {
        var messages = ValidateModel(model);
        // Excluding the view's own ID lets an update keep its current name.
        if (MasterEntities.CustomViews.Any(cv => cv.ID != model.ID && cv.OwnerID == model.OwnerID && cv.Name == model.Name))
        {
            messages.Add(new Message(nameof(model.Name), "NOT_UNIQUE"));
        }

        if (messages.Any())
        {
            throw new NotValidException(new Report(nameof(CustomView), model.ID.ToString(), messages));
        }
    }
}
