/*
 * Stores custom periods in the master entity set. IMasterEntities is handed to the EntityContext
 * base and also kept here for direct access to the CustomPeriods set. Create and Update validate
 * the model before touching the store and throw NotValidException if it fails. Every write ends
 * with SaveChanges. Lookups either filter by period type or go through the base class's
 * GetEntityByID.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.ContextHelpers;
using Shared.Exceptions;
using Shared.Validation;
using CustomPeriod = Dorlavex.Master.Models.CustomPeriod;

namespace Dorlavex.Master.Contexts;

public class CustomPeriodContext : EntityContext<CustomPeriod, Entities.CustomPeriod>, ICustomPeriodContext
{
    public CustomPeriodContext(IMasterEntities masterEntities)
        : base(masterEntities)
    {
        MasterEntities = masterEntities;
    }

    private IMasterEntities MasterEntities { get; }

    public void Create(CustomPeriod customPeriod)
    {
        Validate(customPeriod);

        var customPeriodEntity = new Entities.CustomPeriod();

        MapModelToEntity(customPeriod, customPeriodEntity);

        MasterEntities.CustomPeriods.Add(customPeriodEntity);
        MasterEntities.SaveChanges();
    }

    public IEnumerable<CustomPeriod> GetAllForPeriodType(int customPeriodTypeID)
    {
        // The filtered query goes straight to the base class's mapping helper, without being
        // materialised here first.
        var entities = MasterEntities.CustomPeriods.Where(cp => cp.CustomPeriodTypeID == customPeriodTypeID);

        return CreateModelsFromEntities(entities);
    }

    public CustomPeriod GetByID(int customPeriodId)
    {
        var entity = GetEntityByID(customPeriodId);

        return CreateModelFromEntity(entity);
    }

    /// <summary>
    /// Filters by period type and then takes the first period with the exact name. If none matches
    /// it returns null rather than throwing, and if several share the name, the first one the query
    /// yields is returned.
    /// </summary>
    public CustomPeriod? GetForPeriodTypeAndName(int customPeriodTypeID, string name)
    {
        var customPeriod = MasterEntities.CustomPeriods
            .Where(cp => cp.CustomPeriodTypeID == customPeriodTypeID)
            .FirstOrDefault(cp => cp.Name == name);

        if (customPeriod != null)
        {
            return CreateModelFromEntity(customPeriod);
        }

        return null;
    }

    /// <summary>
    /// Validation happens before the stored entity is loaded, so an invalid model fails without any
    /// fetch or change.
    /// </summary>
    public void Update(CustomPeriod customPeriod)
    {
        Validate(customPeriod);

        var entity = GetEntityByID(customPeriod.ID);

        MapModelToEntity(customPeriod, entity);

        MasterEntities.SaveChanges();
    }

    /// <summary>
    /// The entity is loaded by ID through the base class first and then removed. The removal is
    /// saved immediately.
    /// </summary>
    public void Remove(int customPeriodId)
    {
        var entity = GetEntityByID(customPeriodId);
        MasterEntities.CustomPeriods.Remove(entity);
        MasterEntities.SaveChanges();
    }

    /// <summary>
    /// Only the model's own validation rules run; nothing is compared against periods already
    /// stored.
    /// </summary>
    private static void Validate(CustomPeriod model)
    {
        var messages = ValidateModel(model);

        if (messages.Any())
        {
            throw new NotValidException(new Report(nameof(CustomPeriod), model.ID.ToString(), messages));
        }
    }
}
