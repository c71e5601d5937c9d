/*
 * Keeps a per-user list of recently opened dashboards, databases, favourites and alerts and reads
 * it back for the current user. The LogRecent alias points the short name at the model, so the
 * entity is written as Entities.LogRecent. The four ...ForCurrentUser logging methods all go
 * through AddOrIncrementItemForCurrentUser. That method either creates a row through the private
 * Create or refreshes the existing one. GetRecentItemsForCurrentUser pages the user's rows, hides
 * types the user lacks permission for and wraps each row in a LogRecentResponse carrying a finance
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.SharedModels;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Validation;
using LogRecent = Dorlavex.Master.Models.LogRecent;

namespace Dorlavex.Master.Contexts;

public class LogRecentContext(IMasterEntities masterEntities, IAuthorisationRequestor authorisationRequestor)
    : EntityContext<LogRecent, Entities.LogRecent>(masterEntities), ILogRecentContext
{
    private IMasterEntities MasterEntities { get; } = masterEntities;
    private IAuthorisationRequestor AuthorisationRequestor { get; } = authorisationRequestor;

    private void Create(LogRecent model)
    {
        Validate(model);

        var entity = new Entities.LogRecent();
        MapModelToEntity(model, entity);

        MasterEntities.LogRecents.Add(entity);
        MasterEntities.SaveChanges();

        // The generated ID is copied back only after SaveChanges has assigned it.
        model.ID = entity.ID;
    }

    public IList<LogRecentResponse> GetRecentItemsForCurrentUser(int skip, int take)
    {
        var isDashboardAuthorized = AuthorisationRequestor.IsAuthorised("Dashboards");
        var isDatabaseAuthorized = AuthorisationRequestor.IsAuthorised("Databases");
        var isFavouritesAuthorized = AuthorisationRequestor.IsAuthorised("Favourites");

        // Each missing permission hides its entity type. "Alert" is never added, so alerts show
        // regardless of these checks.
        IList<string> skipEntityTypes = new List<string>();

        if (!isDashboardAuthorized)
        {
            skipEntityTypes.Add("Dashboard");
        }

        if (!isDatabaseAuthorized)
        {
            skipEntityTypes.Add("Database");
        }

        if (!isFavouritesAuthorized)
        {
            skipEntityTypes.Add("Favourite");
        }

        // Rows are ordered newest LastOpened first before paging, so skip 10 and take 5 returns
        // the eleventh to fifteenth most recent items.
        var query = MasterEntities.LogRecents
            .Where(r => r.UserID == AuthorisationRequestor.ID && !skipEntityTypes.Contains(r.EntityType))
            .OrderByDescending(r => r.LastOpened)
            .SkipAndTake(skip, take);

        var entries = CreateModelsFromEntities(query).ToList();

        // The finance flag costs one Find per entry. Databases are looked up directly, and alerts
        // and favourites through the favourite's Database. A missing row, or any other type such
        // as "Dashboard", leaves the flag false.
        return entries.Select(r =>
        {
            var isFinanceReport = false;

            if (r.EntityType == "Database")
            {
                var db = MasterEntities.EFDatabases.Find(r.EntityID);
                if (db != null)
                {
                    isFinanceReport = db.IsFinance;
                }
            }
            else if (r.EntityType == "Alert" || r.EntityType == "Favourite")
            {
                var db = MasterEntities.Favourites.Find(r.EntityID)?.Database;
                if (db != null)
                {
                    isFinanceReport = db.IsFinance;
                }
            }

            return new LogRecentResponse(r.EntityID, r.EntityType, r.LastOpened, r.Title, r.UserID, isFinanceReport);
        }).ToList();
    }

    public void LogRecentDashboardForCurrentUser(int dashboardId, string dashboardName)
    {
        AddOrIncrementItemForCurrentUser(dashboardId, dashboardName, "Dashboard");
    }

    public void LogRecentDatabaseForCurrentUser(int databaseId, string databaseName)
    {
        AddOrIncrementItemForCurrentUser(databaseId, databaseName, "Database");
    }

    public void LogRecentFavouriteForCurrentUser(int favouriteId, string favouriteName)
    {
        AddOrIncrementItemForCurrentUser(favouriteId, favouriteName, "Favourite");
    }

    public void LogRecentAlertForCurrentUser(int alertId, string alertName)
    {
        AddOrIncrementItemForCurrentUser(alertId, alertName, "Alert");
    }

    /// <summary>
    /// An item is identified by user, entity ID and entity type together, so the same ID logged as
    /// a dashboard and as a database gives two rows.
    /// </summary>
    private void AddOrIncrementItemForCurrentUser(int entityId, string entityName, string entityType)
    {
        var existingRecentItem = MasterEntities.LogRecents
            .FirstOrDefault(r => r.UserID == AuthorisationRequestor.ID && r.EntityID == entityId && r.EntityType == entityType);

        if (existingRecentItem == null)
        {
            // New rows start at Count 0 and each later open adds one, so after three opens Count
            // is 2.
            Create(new LogRecent
            {
                LastOpened = DateTime.UtcNow,
                Count = 0,
                Title = entityName,
                EntityType = entityType,
                EntityID = entityId,
                UserID = AuthorisationRequestor.ID
            });
        }
        else
        {
            // The title is overwritten with the latest name, so a renamed item shows its current
            // name. The tracked changes are saved by the following SaveChanges.
            existingRecentItem.Title = entityName;
            existingRecentItem.LastOpened = DateTime.UtcNow;
            existingRecentItem.Count++;
            MasterEntities.SaveChanges();
        }
    }

    private void Validate(LogRecent model)
    {
        var messages = ValidateModel(model);

        if (messages.Any())
        {
            throw new NotValidException(new Report("LogRecent", model.ID.ToString(), messages));
        }
    }

    /// <summary>
    /// Response shape for the recent list: the LogRecent model plus IsFinance, which defaults to
    /// false when not passed.
    /// </summary>
    public class LogRecentResponse : LogRecent
    {
        public bool IsFinance { get; set; }

        public LogRecentResponse(int EntityID, string EntityType, DateTime LastOpened, string Title, int UserID, bool IsFinance = false)
        {
            this.EntityID = EntityID;
            this.EntityType = EntityType;
            this.EntityType = EntityType;
            this.LastOpened = LastOpened;
            this.Title = Title;
            this.UserID = UserID;
            this.IsFinance = IsFinance;
        }
    }
}
