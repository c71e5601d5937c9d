/*
 * Keeps usage records that link a contact to a database at a given moment. Create and Update check
 * that both referenced rows exist, then map the model and save. Create copies the generated ID
 * back to the model. CreateOrUpdate chooses by whether ID is 0, not by the moment, contact and
 * database key; that key lookup is exposed separately through FindByMomentContactDatabase.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Cloud.Models;
using Shared.ContextHelpers;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Validation;
using System;
using Shared.Helpers;

namespace Dorlavex.Cloud.Contexts;

public class DatabaseUsageContext : CloudEntityContext<DatabaseUsage, Entities.DatabaseUsage>
{
    public DatabaseUsageContext(CloudContext cloud) : base(cloud, cloud.Entities) { }

    public void Create(DatabaseUsage model)
    {
        this.Validate(model);

        var entity = new Entities.DatabaseUsage();
        this.MapModelToEntity(model, entity);
                
        this.Cloud.Entities.DatabaseUsages.Add(entity);
        this.Cloud.Entities.SaveChanges();
        // The generated ID is available only after SaveChanges, so it is copied back here.
        model.ID = entity.ID;
    }

    public void Delete(int id)
    {
        var entity = this.GetEntityByID(id);
        this.Cloud.Entities.DatabaseUsages.Remove(entity);
        this.Cloud.Entities.SaveChanges();
    }

    public IEnumerable<DatabaseUsage> GetAllForContact(int contactID)
    {
        var entities = this.Cloud.Entities.DatabaseUsages.Where(u => u.ContactID == contactID);            
        return this.CreateModelsFromEntities(entities);
    }

    public IEnumerable<DatabaseUsage> GetAllForDatabase(int databaseID)
    {
        var entities = this.Cloud.Entities.DatabaseUsages.Where(u => u.DatabaseID == databaseID);            
        return this.CreateModelsFromEntities(entities);
    }

    public DatabaseUsage GetByID(int id)
    {
        var entity = this.GetEntityByID(id);
        return this.CreateModelFromEntity(entity);
    }

    public void Update(DatabaseUsage model)
    {            
        this.Validate(model);

        var entity = this.GetEntityByID(model.ID);
        this.MapModelToEntity(model, entity);            
        this.Cloud.Entities.SaveChanges();
    }

    public void CreateOrUpdate(DatabaseUsage model)
    {
        // A model with ID 0 has never been saved. Any other ID goes to Update, which looks up that
        // row.
        if (model.ID == 0) this.Create(model);
        else this.Update(model);
    }
        
    public DatabaseUsage FindByMomentContactDatabase(DateTime moment, int contactID, int databaseID)
    {
        var entity = this.FindEntityByMomentContactDatabase(moment, contactID, databaseID);
        // Returns null when no row matches the key.
        return entity != null ? this.CreateModelFromEntity(entity) : null;
    }

    internal Entities.DatabaseUsage FindEntityByMomentContactDatabase(DateTime moment, int contactID, int databaseID)
    {
        // SingleOrDefault throws if two rows share the same moment, contact and database.
        return this.Cloud.Entities.DatabaseUsages.SingleOrDefault(u => u.Moment == moment && u.ContactID == contactID && u.DatabaseID == databaseID);
    }

    private void Validate(DatabaseUsage model)
    {
        var messages = ValidateModel(model);
        if (this.Cloud.Databases.FindEntityByID(model.DatabaseID) == null) messages.Add(new Message(nameof(model.DatabaseID), "INVALID_VALUE"));
        // Unlike dashboard usage, ContactID is required here, and any ID with no matching contact
        // is reported.
        if (this.Cloud.Contacts.FindEntityByID(model.ContactID) == null) messages.Add(new Message(nameof(model.ContactID), "INVALID_VALUE"));
        // The report is labelled Database and carries the usage's own ID.
        if (messages.Any()) throw new NotValidException(new Report("Database", model.ID.ToString(), messages));
    }
}
