/*
 * Stores custom period types in the master entity set, keeping IMasterEntities for direct access
 * alongside the EntityContext base. Create validates first and throws NotValidException on any
 * message before adding and saving. Reads cover a full materialised list, lookup by ID or name,
 * and paged or default-paged listing. There are also checks for a sync source and item pair and
 * for links to solutions.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.SharedModels;
using Shared.ContextHelpers;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.Validation;
using CustomPeriodType = Dorlavex.Master.Models.CustomPeriodType;

namespace Dorlavex.Master.Contexts;

public class CustomPeriodTypeContext : EntityContext<CustomPeriodType, Entities.CustomPeriodType>, ICustomPeriodTypeContext
{
    public CustomPeriodTypeContext(IMasterEntities masterEntities)
        : base(masterEntities)
    {
        MasterEntities = masterEntities;
    }

    private IMasterEntities MasterEntities { get; }

    public void Create(CustomPeriodType customPeriodType)
    {
        // Validation runs before the entity is built, so a failing model adds nothing.
        Validate(customPeriodType);

        var customPeriodTypeEntity = new Entities.CustomPeriodType();

        MapModelToEntity(customPeriodType, customPeriodTypeEntity);

        MasterEntities.CustomPeriodTypes.Add(customPeriodTypeEntity);
        MasterEntities.SaveChanges();
    }

    public IEnumerable<CustomPeriodType> AsEnumerable()
    {
        // ToArray loads every row before mapping, so CreateModelFromEntity runs on in-memory
        // entities. The Select itself is evaluated lazily when the result is enumerated.
        return MasterEntities.CustomPeriodTypes.ToArray().Select(CreateModelFromEntity);
    }

    public CustomPeriodType GetByID(int id)
    {
        var entity = GetEntityByID(id);

        return CreateModelFromEntity(entity);
    }

    /// <summary>
    /// Returns the first type whose name matches exactly, or null when none does.
    /// </summary>
    public CustomPeriodType? GetByName(string name)
    {
        var entity = MasterEntities.CustomPeriodTypes.FirstOrDefault(p => p.Name == name);
        if (entity is not null)
        {
            return CreateModelFromEntity(entity);
        }

        return null;
    }

    public IEnumerable<CustomPeriodType> GetAll()
    {
        // A fresh PageRequest is used, so the listing follows that type's default sort and paging.
        var request = new PageRequest();

        return GetAll(request).Results;
    }

    public PageResponse<CustomPeriodType> GetAll(PageRequest request)
    {
        // No pre-filtered query is passed. Sort column, direction, skip and take are taken from
        // the request, and the total count comes back through totalItems.
        var query = Query(out var totalItems, query: null, request.SortColumn, request.SortDescending, request.Skip, request.Take);

        return new PageResponse<CustomPeriodType>(CreateModelsFromEntities(query), totalItems);
    }

    /// <summary>
    /// Returns the unexecuted query over entities rather than models, so the caller can compose
    /// further or decide when it runs.
    /// </summary>
    public IQueryable<Entities.CustomPeriodType> GetForSyncItem(string sourceName, string itemName)
    {
        return MasterEntities.CustomPeriodTypes.Where(x => x.SyncSourceName == sourceName && x.SyncItemName == itemName);
    }

    /// <summary>
    /// Find looks the type up by key. A missing ID gives false instead of an error; otherwise the
    /// result is true when the type has at least one solution.
    /// </summary>
    public bool IsUsedInSolution(int id)
    {
        var customPeriodType = MasterEntities.CustomPeriodTypes.Find(id);
        if (customPeriodType == null)
        {
            return false;
        }

        return customPeriodType.Solutions.Any();
    }

    public void RemoveById(int id)
    {
        // Loaded through the base class's GetEntityByID before removal, and the change is saved at
        // once.
        var entity = GetEntityByID(id);
        MasterEntities.CustomPeriodTypes.Remove(entity);
        MasterEntities.SaveChanges();
    }

    private static void Validate(CustomPeriodType model)
    {
        var messages = ValidateModel(model);

        if (messages.Any())
        {
            throw new NotValidException(new Report(nameof(CustomPeriodType), model.ID.ToString(), messages));
        }
    }
}
