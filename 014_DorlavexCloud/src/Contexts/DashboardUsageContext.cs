/*
 * Stores and reads dashboard usage records, each tied to a dashboard and an optional contact at a
 * given moment. Create and Update both run Validate first, then copy the model onto an entity and
 * save. Create writes the generated ID back onto the model. CreateOrUpdate chooses between them by
 * looking for an existing row with the same moment, contact and dashboard, so repeated reports for
 * one key keep updating a single row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Cloud.Models;
using Shared.ContextHelpers;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Validation;

namespace Dorlavex.Cloud.Contexts;

public class DashboardUsageContext : CloudEntityContext<DashboardUsage, Entities.DashboardUsage>
{
    public DashboardUsageContext(CloudContext cloud) : base(cloud, cloud.Entities) { }

    public void Create(DashboardUsage model)
    {
        Validate(model);

        var entity = new Entities.DashboardUsage();
        MapModelToEntity(model, entity);
                
        Cloud.Entities.DashboardUsages.Add(entity);
        Cloud.Entities.SaveChanges();
        // The ID exists only after SaveChanges, so it is copied back afterwards to let callers
        // refer to the new row.
        model.ID = entity.ID;
    }

    public IEnumerable<DashboardUsage> GetAllForContact(int contactID)
    {
        var entities = Cloud.Entities.DashboardUsages.Where(u => u.ContactID == contactID);            
        return CreateModelsFromEntities(entities);
    }

    public IEnumerable<DashboardUsage> GetAllForDashboard(int dashboardID)
    {
        var dashboard = Cloud.Dashboards.GetEntityByID(dashboardID);
        // Reads the usages through the dashboard entity's navigation collection rather than by
        // querying the usage set directly.
        return CreateModelsFromEntities(dashboard.DashboardUsages);
    }

    public void Update(DashboardUsage model)
    {            
        Validate(model);
        var entity = GetEntityByID(model.ID);
        MapModelToEntity(model, entity);            
        Cloud.Entities.SaveChanges();
    }

    public void CreateOrUpdate(DashboardUsage usage)
    {
        // The lookup ignores usage.ID. When a row is found, any caller-supplied ID is replaced
        // with that row's ID before Update runs.
        var entity = FindEntityByMomentContactDashboard(usage.Moment, usage.ContactID, usage.DashboardID);
            
        if (entity == null)
        {
            Create(usage);
        }
        else
        {
            usage.ID = entity.ID;
            Update(usage);
        }
    }

    private Entities.DashboardUsage FindEntityByMomentContactDashboard(DateTime moment, int? contactID, int dashboardID)
    {
        // SingleOrDefault throws if more than one row shares this key, so the moment, contact and
        // dashboard combination has to stay unique.
        return Cloud.Entities.DashboardUsages.SingleOrDefault(u => u.Moment == moment && u.ContactID == contactID && u.DashboardID == dashboardID);
    }

    private void Validate(DashboardUsage model)
    {
        var messages = ValidateModel(model);

        if (Cloud.Dashboards.FindEntityByID(model.DashboardID) == null) messages.Add(new Message(nameof(model.DashboardID), "INVALID_VALUE"));
        var contact = Cloud.Contacts.FindEntityByID(model.ContactID);
        // ContactID is optional: a null value passes, and only a non-null ID that matches no
        // contact is reported.
        if (model.ContactID.HasValue && contact == null) messages.Add(new Message(nameof(model.ContactID), "INVALID_VALUE"));

        // All failures are collected before throwing, so one report lists every bad field,
        // labelled Dashboard with the model's ID.
        if (messages.Any()) throw new NotValidException(new Report("Dashboard", model.ID.ToString(), messages));
    }
}
