/*
 * Create, read, update and delete operations for dashboard lines, converting between the Line
 * model and its entity through the inherited mapping and lookup helpers. Create and Update
 * validate the model first, then map it onto an entity. Every write calls SaveChanges at once, so
 * each call is its own save.
 */
namespace Dorlavex.Master.Contexts;

using System.Collections.Generic;
using System.Linq;
using Abstractions;
using Entities;
using Models;
using Shared.Exceptions;
using Shared.Validation;
using Line = Models.Line;

public class LineContext : EntityContext<Line, Entities.Line>, IQueryableContext<Line>, ILineContext
{
    public LineContext(IMasterEntities masterEntities) : base(masterEntities)
    {
        MasterEntities = masterEntities;
    }

    private IMasterEntities MasterEntities { get; }

    public void Create(Line model)
    {
        // Validation runs before any entity is touched, so an invalid model never reaches the
        // entity set.
        Validate(model);
        var newEntity = new Entities.Line();
        MapModelToEntity(model, newEntity);
        MasterEntities.Lines.Add(newEntity);
        MasterEntities.SaveChanges();
        // The ID is known only after SaveChanges, so it is copied back here for the caller's
        // model.
        model.ID = newEntity.ID;
    }

    public void Delete(int id)
    {
        var entity = GetEntityByID(id);
        MasterEntities.Lines.Remove(entity);
        MasterEntities.SaveChanges();
    }

    public IEnumerable<Line> GetAll()
    {
        var entities = MasterEntities.Lines.ToList();
        return CreateModelsFromEntities(entities);
    }

    public IEnumerable<Line> GetAllForDashboard(int dashboardID)
    {
        // The filtered query is passed on unmaterialized, so only this dashboard's lines are
        // loaded.
        var query = MasterEntities.Lines.Where(l => l.DashboardID == dashboardID);
        return CreateModelsFromEntities(query);
    }

    public Line GetByID(int id)
    {
        var entity = GetEntityByID(id);
        return CreateModelFromEntity(entity);
    }

    public void Update(Line model)
    {
        Validate(model);
        // The stored row is found by the model's ID and overwritten by the mapping.
        var entity = GetEntityByID(model.ID);
        MapModelToEntity(model, entity);
        MasterEntities.SaveChanges();
    }

    private void Validate(Line model)
    {
        var messages = ValidateModel(model);

        if (messages.Any())
        {
            throw new NotValidException(new Report(nameof(Models.Line), model.ID.ToString(), messages));
        }
    }
}
