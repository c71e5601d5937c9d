/*
 * Manages database records owned by accounts, covering creation, update, deletion, paged listing
 * and lookup by name. Names are compared case-insensitively within an account in the search
 * filter, in FindEntityByNameInAccount and in Validate's uniqueness check. Create and Update
 * validate before mapping and saving. CreateOrUpdate picks between them by whether the model's ID
 * is still 0. GetOrCreateIDByName skips Validate and inserts a minimal row holding only the
 * account and the name.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Cloud.Models;
using Shared.ContextHelpers;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Helpers;
using Shared.Validation;

namespace Dorlavex.Cloud.Contexts;

public class DatabaseContext : CloudEntityContext<Database, Entities.Database>
{
    public DatabaseContext(CloudContext cloud) : base(cloud, cloud.Entities) { }

    public void Create(Database model)
    {
        this.Validate(model);

        var entity = new Entities.Database();
        this.MapModelToEntity(model, entity);
                
        this.Cloud.Entities.Databases.Add(entity);
        this.Cloud.Entities.SaveChanges();
        model.ID = entity.ID;
    }

    public void Delete(int id)
    {
        var entity = this.GetEntityByID(id);            
        this.Cloud.Entities.Databases.Remove(entity);
        this.Cloud.Entities.SaveChanges();
    }

    public IEnumerable<Database> GetAll()
    {
        // The parameterless overloads build a default PageRequest and return only the Results,
        // discarding the total.
        var request = new PageRequest();
        return this.GetAll(request).Results;
    }

    public PageResponse<Database> GetAll(PageRequest request)
    {
        // No prefiltered source is given here, unlike GetAllForAccount, which hands Query its
        // account-filtered query.
        var entities = this.Query(out var total, null, request).ToList();
        return new PageResponse<Database>(this.CreateModelsFromEntities(entities), total);
    }

    public IEnumerable<Database> GetAllForAccount(int accountID)
    {
        var request = new PageRequest();
        return GetAllForAccount(accountID, request).Results;
    }

    public PageResponse<Database> GetAllForAccount(int accountID, PageRequest request, string search = null)
    {
        var entities = this.Cloud.Entities.Databases.Where(d => d.AccountID == accountID);

        if (!string.IsNullOrWhiteSpace(search))
        {                
            // Both sides are lowered, so the match ignores case. For example, the search "Sales"
            // matches a Name or Title of "q3-sales".
            entities = entities.Where(d => d.Name.ToLower().Contains(search.ToLower()) || d.Title.ToLower().Contains(search.ToLower()));
        }

        // The account and search filters are composed before this call, so Query pages over the
        // filtered rows and also fills resultCount for the response.
        var result = this.Query(out int resultCount, entities, request);
            
        return new PageResponse<Database>(this.CreateModelsFromEntities(result), resultCount);
    }

    public Database GetByID(int id)
    {
        var entity = this.GetEntityByID(id);     
        return this.CreateModelFromEntity(entity);
    }
            
    public void Update(Database model)
    {
        this.Validate(model);

        var entity = this.GetEntityByID(model.ID);
        this.MapModelToEntity(model, entity);
        this.Cloud.Entities.SaveChanges();
    }

    public void CreateOrUpdate(Database model)
    {
        // An ID of 0 marks a model that is not yet saved, because Create assigns the real ID only
        // after SaveChanges.
        if (model.ID == 0) this.Create(model);
        else this.Update(model);
    }

    public Database FindByNameInAccount(string name, int accountID)
    {
        var entity = this.FindEntityByNameInAccount(name, accountID);
        return entity != null ? this.CreateModelFromEntity(entity) : null;
    }
        
    public int GetOrCreateIDByName(string name, int accountID)
    {
        var entity = FindEntityByNameInAccount(name, accountID);
            
        if (entity == null)
        {
            // This insert skips Validate, so only AccountID and Name are set and the account's
            // existence is not checked.
            entity = new Entities.Database { AccountID = accountID, Name = name };
            this.Cloud.Entities.Databases.Add(entity);
            this.Cloud.Entities.SaveChanges();
        }

        // This is either the existing row's ID or the one generated by SaveChanges above.
        return entity.ID;            
    }

    internal Entities.Database FindEntityByNameInAccount(string name, int accountID)
    {
        // The name match ignores case. SingleOrDefault throws if more than one row in the account
        // matches.
        return this.Cloud.Entities.Databases.SingleOrDefault(d => d.Name.ToLower() == name.ToLower() && d.AccountID == accountID);
    }

    private void Validate(Database model)
    {
        var messages = ValidateModel(model);
        if (this.Cloud.Accounts.FindEntityByID(model.AccountID) == null) messages.Add(new Message(nameof(model.AccountID), "INVALID_VALUE"));
        // Blank or whitespace names skip the uniqueness check entirely.
        if (!string.IsNullOrWhiteSpace(model.Name))
        {
            // Excluding the model's own ID lets an update keep its current name. For a new model
            // with ID 0, every row in the account is compared.
            if (this.Cloud.Entities.Databases.Any(d => d.AccountID == model.AccountID && d.ID != model.ID && d.Name.ToLower() == model.Name.ToLower())) messages.Add(new Message(nameof(model.Name), "NOT_UNIQUE"));
        }
        // All messages are collected first, so one NotValidException reports both a bad account
        // and a duplicate name together.
        if (messages.Any()) throw new NotValidException(new Report("Database", model.ID.ToString(), messages));
    }
}
