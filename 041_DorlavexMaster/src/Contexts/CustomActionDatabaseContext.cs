/*
 * Stores the links between a custom action and a database, optionally narrowed to a stream and a
 * dimension, in the master entity store. Create, Update, Delete and the per-database listing
 * require superuser authorisation. GetByID and both GetAllForCustomAction overloads require a
 * privileged user. Create and Update both go through Validate before anything is written, and
 * Validate gathers every problem into one list and throws a single NotValidException. Callers that
 * already hold the database metadata can pass it in so it is not loaded again.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Database.Metadata;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.Master.Services;
using Dorlavex.SharedModels;
using Shared.Exceptions;
using Shared.Helpers;
using Shared.Validation;

namespace Dorlavex.Master.Contexts;

public class CustomActionDatabaseContext : MasterEntityContext<CustomActionDatabase, EFCustomActionDatabase>
{
    public CustomActionDatabaseContext(MasterContext master, IAuthorisationRequestor authorisationUser, IDatabaseMetadataProvider databaseMetadataProvider)
        : base(master, master.MasterEntities, authorisationUser)
    {
        DatabaseMetadataProvider = databaseMetadataProvider;
    }

    private IDatabaseMetadataProvider DatabaseMetadataProvider { get; }

    public void Create(CustomActionDatabase model, DatabaseMetadata? cachedDatabaseMetadata = null)
    {
        Master.AuthoriseSuperuser();
        // Validation runs before the entity is built, so an invalid model throws and nothing is
        // added to the store.
        Validate(model, cachedDatabaseMetadata);

        var entity = new EFCustomActionDatabase();
        MapModelToEntity(model, entity);

        Master.MasterEntities.EFCustomActionDatabases.Add(entity);
        Master.MasterEntities.SaveChanges();

        // Update the given object ID with the ID of the object as saved to the database.
        model.ID = entity.ID;
    }

    /// <summary>
    /// Deletion is refused when the owning custom action has a SolutionID. The error message
    /// carries that action's name, and the link is left in place.
    /// </summary>
    public void Delete(int id)
    {
        Master.AuthoriseSuperuser();
        var customActionDatabase = GetEntityByID(id);
        var customAction = customActionDatabase.CustomAction;
        if (customAction.SolutionID != null)
        {
            var messages = new List<Message>
            {
                new($"CANNOT_UPDATE_SOLUTION_ITEM:CustomAction:{customAction.Name}")
            };

            throw new NotValidException(new Report(nameof(CustomActionDatabase), id.ToString(), messages));
        }

        Master.MasterEntities.EFCustomActionDatabases.Remove(customActionDatabase);
        Master.MasterEntities.SaveChanges();
    }

    public PageResponse<CustomActionDatabase> GetAllForCustomAction(PageRequest request, int customActionID)
    {
        AuthorisationUser.AuthorisePrivilegedUser();

        // The sort column "database.title" is matched case-insensitively and rewritten to
        // "database.displayname" before querying. Any other sort column is passed through
        // unchanged.
        if (!string.IsNullOrWhiteSpace(request.SortColumn) && request.SortColumn.ToLower() == "database.title")
        {
            request.SortColumn = "database.displayname";
        }

        var query = Master.MasterEntities.EFCustomActionDatabases
            .Where(e => e.CustomActionID == customActionID);

        // Query, from the base context, applies the request to the custom-action filter and
        // returns the total item count through totalItems for the response.
        var results = Query(out var totalItems, query, request);

        return new PageResponse<CustomActionDatabase>(CreateModelsFromEntities(results), totalItems);
    }

    public IEnumerable<CustomActionDatabase> GetAllForCustomAction(int customActionID)
    {
        // A fresh PageRequest is used, so the result follows whatever sort and paging defaults
        // that type carries.
        var request = new PageRequest();

        return GetAllForCustomAction(request, customActionID).Results;
    }

    public IEnumerable<CustomActionDatabase> GetAllForDatabase(int databaseID)
    {
        Master.AuthoriseSuperuser();
        var customActionDatabases = Master.MasterEntities.EFCustomActionDatabases.Where(e => e.DatabaseID == databaseID).ToList();

        return CreateModelsFromEntities(customActionDatabases);
    }

    public CustomActionDatabase GetByID(int id)
    {
        AuthorisationUser.AuthorisePrivilegedUser();
        var entity = GetEntityByID(id);

        return CreateModelFromEntity(entity);
    }

    /// <summary>
    /// Validate runs before the stored entity is loaded. Its duplicate check skips rows with the
    /// model's own ID, so re-saving an unchanged link passes.
    /// </summary>
    public void Update(CustomActionDatabase model, DatabaseMetadata? cachedDatabaseMetadata = null)
    {
        Master.AuthoriseSuperuser();
        Validate(model, cachedDatabaseMetadata);
        var entity = GetEntityByID(model.ID);

        MapModelToEntity(model, entity);

        Master.MasterEntities.SaveChanges();
    }

    /// <summary>
    /// The custom action must exist, must not belong to a solution, and must be of type Query. The
    /// database must exist, and the combination must not duplicate another link. A non-empty stream
    /// or dimension must also appear in the database metadata when that metadata is available.
    /// </summary>
    private void Validate(CustomActionDatabase model, DatabaseMetadata? cachedDatabaseMetadata = null)
    {
        var messages = ValidateModel(model);

        var existingCustomAction = Master.CustomActions.FindEntityByID(model.CustomActionID);
        if (existingCustomAction == null)
        {
            messages.Add(new Message(nameof(model.CustomActionID), "INVALID_VALUE"));
        }
        else
        {
            if (existingCustomAction.SolutionID != null)
            {
                messages.Add(new Message(nameof(model.CustomActionID), $"CANNOT_UPDATE_SOLUTION_ITEM:CustomAction:{existingCustomAction.Name}"));
            }

            // The type is compared ignoring case, so "query" or "QUERY" passes and any other type
            // adds an error.
            if (existingCustomAction.Type.ToLower() != ("Query").ToLower()) // Custom Query
            {
                messages.Add(new Message(nameof(model.CustomActionID), "DATABASE_CANNOT_BE_SAVED_AGAINST_NON_QUERY_CUSTOM_ACTION"));
            }
        }

        if (!Master.MasterEntities.EFDatabases.Any(d => d.ID == model.DatabaseID))
        {
            messages.Add(new Message(nameof(model.DatabaseID), "INVALID_VALUE"));
        }

        // Uniqueness covers the custom action, database, stream and dimension together. For
        // example, two links with the same action and database but different streams are both
        // allowed.
        if (Master.MasterEntities.EFCustomActionDatabases.Any(e => e.ID != model.ID && e.CustomActionID == model.CustomActionID && e.DatabaseID == model.DatabaseID && e.Stream == model.Stream && e.Dimension == model.Dimension))
        {
            messages.Add(new Message(nameof(model.DatabaseID), "DUPLICATE_CUSTOM_ACTION_DATABASE_EXISTS"));
        }

        // Metadata supplied by the caller is used as is; only when it is null is it fetched from
        // the provider.
        cachedDatabaseMetadata ??= DatabaseMetadataProvider.GetMetadata(model.DatabaseID);
        // When the metadata is unavailable, stream and dimension names are not checked at all.
        if (cachedDatabaseMetadata.IsAvailable)
        {
            // A null or empty stream skips this check; otherwise it must equal a stream name
            // exactly, using ordinal string equality.
            if (!string.IsNullOrEmpty(model.Stream) && !cachedDatabaseMetadata.Streams.Any(s => s.Name == model.Stream))
            {
                messages.Add(new Message(nameof(model.Stream), "INVALID_VALUE"));
            }

            if (!string.IsNullOrEmpty(model.Dimension) && !cachedDatabaseMetadata.Dimensions.Any(s => s.Name == model.Dimension))
            {
                messages.Add(new Message(nameof(model.Dimension), "INVALID_VALUE"));
            }
        }

        // All collected messages are reported together, keyed by the model's ID.
        if (messages.Any())
        {
            throw new NotValidException(new Report(nameof(CustomActionDatabase), model.ID.ToString(), messages));
        }
    }
}
