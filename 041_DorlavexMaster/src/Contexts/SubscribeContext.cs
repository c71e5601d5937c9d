/*
 * Manages a user's subscriptions, each tied to either a favourite or a dashboard: creating,
 * updating, deleting by ID or by unsubscribe token, and querying. Writes are validated and
 * authorised against the stored entity. Before each create or update the next run time is
 * recalculated and the retry count is reset. Creation, every changed field on update, and deletion
 * each produce an audit entry. Unsubscribe tokens are generated on create or on demand, and
 * deleting by token skips authorisation. When a user is purged, that user's subscriptions are also
 * marked for removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Identity;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Contexts.Internal.Interfaces;
using Dorlavex.Master.Contexts.Subscription;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.DateTimeProvider;
using Shared.Exceptions;
using Shared.PasswordGenerator;
using Shared.Validation;
using static Dorlavex.Master.Constants.MasterConstants;
using IAuthorisationRequestor = Dorlavex.SharedModels.IAuthorisationRequestor;

namespace Dorlavex.Master.Contexts;

class SubscribeContext : EntityContext<Subscribe, EFSubscribe>, ISubscribeContext, IUserPurgeable
{
    internal SubscribeContext(IMasterEntities masterEntities, 
        IAuthoriser authoriser, 
        IDateTimeProvider dateTimeProvider, 
        IInternalDashboardContext dashboardContext,
        IInternalLogAuditContext auditLogger,
        IAuthorisationRequestor applicationUser
    ) : base(masterEntities)
    {
        MasterEntities = masterEntities;
        Authoriser = authoriser;
        DateTimeProvider = dateTimeProvider;
        Dashboards = dashboardContext;
        AuditLogger = auditLogger;
        ApplicationUser = applicationUser;
    }

    private IMasterEntities MasterEntities { get; }
    private IAuthoriser Authoriser { get; }
    private IDateTimeProvider DateTimeProvider { get; }
    private IInternalDashboardContext Dashboards { get; }
    private IInternalLogAuditContext AuditLogger { get; }
    private IAuthorisationRequestor ApplicationUser { get; }

    public void Create(Subscribe model)
    {
        // Model checks run before a token or entity exists, so an invalid request writes nothing.
        Validate(model);

        // The token is set on the model before mapping and replaces any token the caller supplied.
        AddUnsubscribeToken(model);
        var entity = new EFSubscribe();
        MapModelToEntity(model, entity);
        // Authorisation and the duplicate check run on the mapped entity before it is added to the
        // set.
        Authorise(entity);
        ValidateCreation(entity);

        PreProcessSubscriptionBeforeSave(entity);
        MasterEntities.EFSubscribes.Add(entity);

        var subscriptionType = GetSubscriptionType(entity);

        // The entity is saved before the audit call so it is already stored when logged; the
        // second save persists whatever the audit call recorded.
        MasterEntities.SaveChanges();

        AuditLogger.LogSubscriptionCreated(ApplicationUser, entity, subscriptionType);

        MasterEntities.SaveChanges();
        // The generated ID is copied back only after both saves succeed.
        model.ID = entity.ID;
    }

    public void Delete(int id)
    {
        PerformDelete(id);
    }

    public void DeleteUsingToken(string token)
    {
        // A blank token is reported exactly like an unknown one.
        if (string.IsNullOrWhiteSpace(token))
        {
            throw new NotFoundException("UNSUBSCRIBE_TOKEN_DOES_NOT_EXIST");
        }

        var subscriptionQuery = MasterEntities.EFSubscribes.Where(subscription => subscription.UnsubscribeToken == token);
        if (!subscriptionQuery.Any())
        {
            throw new NotFoundException("UNSUBSCRIBE_TOKEN_DOES_NOT_EXIST");
        }

        // Single throws if more than one subscription shares the token.
        var subscriptionId = subscriptionQuery.Select(subscription => subscription.ID).Single();

        // No authorisation here: holding the token is enough to delete, without checking the
        // current user against the subscription.
        PerformDelete(subscriptionId, false);
    }

    public IEnumerable<Subscribe> GetAllForFavourite(int favouriteID)
    {
        var entities = MasterEntities.EFSubscribes.Where(s => s.FavouriteID == favouriteID);
        return CreateModelsFromEntities(entities);
    }

    public IEnumerable<Subscribe> GetAllForDashboard(int dashboardID)
    {
        // Reads the dashboard's own Subscribes collection, and no per-subscription authorisation
        // is applied.
        var dashboard = Dashboards.GetEntityByID(dashboardID);
        return CreateModelsFromEntities(dashboard.Subscribes);
    }

    public int GetCountForDashboard(int dashboardID)
    {
        return MasterEntities.EFSubscribes.Where(s => s.DashboardID == dashboardID).Count();
    }

    public IEnumerable<Subscribe> GetAllForScheduledDatabaseBuild(int databaseID)
    {
        // Only subscriptions tied to a favourite can match, since dashboard subscriptions have no
        // Favourite.
        var entities = MasterEntities.EFSubscribes.Where(s => s.Favourite.DatabaseID == databaseID)
            .OrderBy(s => s.FavouriteID);
        // The schedule filter runs in memory after mapping, because IsOnScheduledDatabaseBuild
        // works on the model's schedule.
        return CreateModelsFromEntities(entities).Where(s => s.Schedule.IsOnScheduledDatabaseBuild());
    }

    public Subscribe GetByID(int id)
    {
        var entity = GetEntityByID(id);
        Authorise(entity);
        return CreateModelFromEntity(entity);
    }

    public string GetOrCreateUnsubscribeTokenTokenByIDAndUserID(int? favouriteID, UserId userID, int? dashboardID = null)
    {
        // Both the lookup and the update bypass authorisation, and a missing subscription throws
        // NotFoundException.
        var subscription = GetSubscriptionByIDAndUserID(favouriteID, userID, dashboardID, bypassAuth: true);
        if (subscription.UnsubscribeToken == null)
        {
            // A stored token is returned as it is, and a new one is made only when none exists.
            // Saving it through Update also recalculates NextRun and resets RetryCount.
            AddUnsubscribeToken(subscription);
            Update(subscription, bypassAuth: true);
        }

        return subscription.UnsubscribeToken;
    }

    public Subscribe GetSubscriptionByIDAndUserID(int? favouriteID, UserId userID, int? dashboardID = null, bool bypassAuth = false)
    {
        var model = FindSubscriptionByIDAndUserID(favouriteID, userID, dashboardID, bypassAuth);

        if (model == null)
        {
            throw new NotFoundException(typeof(Subscribe));
        }

        return model;
    }

    public Subscribe FindSubscriptionByIDAndUserID(int? favouriteID, UserId userID, int? dashboardID = null, bool bypassAuth = false)
    {
        // Null IDs must match null columns. For example, favouriteID null with dashboardID 7 finds
        // the user's subscription to dashboard 7. SingleOrDefault throws if more than one row
        // matches.
        var entity = MasterEntities.EFSubscribes.SingleOrDefault(s =>
            s.FavouriteID == favouriteID && s.UserID == userID.Value && s.DashboardID == dashboardID);
        if (entity == null)
        {
            return null;
        }

        if (!bypassAuth)
        {
            Authorise(entity);
        }

        return CreateModelFromEntity(entity);
    }

    public Subscribe GetSubscriptionModelUsingToken(string token)
    {
        if (string.IsNullOrWhiteSpace(token))
        {
            throw new NotValidException("String", "token", "UNSUBSCRIBE_TOKEN_DOES_NOT_EXIST");
        }

        // Unlike DeleteUsingToken, an unknown token here raises NotValidException, and no
        // authorisation is applied.
        var subscriptionEntity = MasterEntities.EFSubscribes.SingleOrDefault(s => s.UnsubscribeToken == token);
        if (subscriptionEntity == null)
        {
            throw new NotValidException("String", "token", "UNSUBSCRIBE_TOKEN_DOES_NOT_EXIST");
        }

        return CreateModelFromEntity(subscriptionEntity);
    }

    void IUserPurgeable.PurgeForUser(EFUser user)
    {
        // Marks the user's subscriptions for removal without calling SaveChanges.
        DeleteAllForUser(user);
    }

    public void Update(Subscribe model, bool bypassAuth = false)
    {
        Validate(model);
        var entity = GetEntityByID(model.ID);
        if (!bypassAuth)
        {
            Authorise(entity);
        }
        
        // Differences are taken before mapping, since afterwards the entity already holds the new
        // values.
        var changedList = CalculateFieldChanged(entity, model);
        MapModelToEntity(model, entity);
        // Runs on every update, so NextRun is recomputed and RetryCount reset even when no field
        // changed.
        PreProcessSubscriptionBeforeSave(entity);

        if (changedList.Count != 0)
        {
            var subscriptionType = GetSubscriptionType(entity);
            foreach (var subscriptionChanged in changedList)
            {           
                // Writes one audit entry per changed field; changing only Time from 09:00 to 10:00
                // logs a single Time entry.
                AuditLogger.LogSubscriptionUpdated(ApplicationUser,
                    entity,
                    subscriptionChanged.FieldChanged,
                    subscriptionChanged.OldValue,
                    subscriptionChanged.NewValue,
                    subscriptionType);
            }        
        }

        // Saves even when nothing changed, which persists the recomputed NextRun and RetryCount.
        MasterEntities.SaveChanges();
    }

    internal void DeleteAllForUser(EFUser userEntity)
    {
        MasterEntities.EFSubscribes.RemoveRange(userEntity.Subscribes);
    }

    private void PerformDelete(int id, bool performAuthorisation = true)
    {
        var entity = GetEntityByID(id);
        if (performAuthorisation)
        {
            Authorise(entity);
        }

        var subscriptionType = GetSubscriptionType(entity);

        // The audit call comes before removal, so the logger still receives the full entity.
        AuditLogger.LogSubscriptionDeleted(ApplicationUser, entity, subscriptionType);

        MasterEntities.EFSubscribes.Remove(entity);
        MasterEntities.SaveChanges();
    }

    private void PreProcessSubscriptionBeforeSave(EFSubscribe subscription)
    {
        // Falls back to loading the user by UserID when the navigation is not set, because the
        // user's time zone is needed for the next run.
        var user = subscription.User ?? MasterEntities.EFUsers.Find(subscription.UserID);
        subscription.NextRun = new NextRunTimeCalculator(DateTimeProvider)
            .Calculate(
                SubscribeSchedule.FromJson(subscription.ScheduleJSON),
                user.TimeZoneInfo
            );
        // Any created or edited subscription starts again with a zero retry count.
        subscription.RetryCount = 0;
    }

    private static void Validate(Subscribe model)
    {
        var validationResult = ValidateModel(model);
        // True when both are null or both are set. FavouriteID 3 with DashboardID null passes,
        // while two nulls fail.
        if ((model.FavouriteID != null) == (model.DashboardID != null))
        {
            validationResult.Add(new Message($"MUST_SET_EXACTLY_ONE:{nameof(model.DashboardID)}:{nameof(model.FavouriteID)}"));
        }

        if (model.FavouriteID == 0 || model.DashboardID == 0)
        {
            // If both IDs are zero, only FavouriteID is named.
            validationResult.Add(new Message(model.FavouriteID == 0 ? nameof(model.FavouriteID) : nameof(model.DashboardID), "CANNOT_BE_ZERO"));
        }

        // Model errors are thrown before the schedule is checked, so schedule problems appear only
        // once the model passes.
        if (validationResult.Any())
        {
            throw new NotValidException(new Report(nameof(Subscribe), model.ID.ToString(), validationResult));
        }

        validationResult = model.Schedule.Validate();
        if (validationResult.Any())
        {
            throw new NotValidException(new Report(nameof(SubscribeSchedule), nameof(SubscribeSchedule), validationResult));
        }
    }

    private void ValidateCreation(EFSubscribe subscription)
    {
        // Uniqueness is per user and target, so different users can subscribe to the same
        // favourite or dashboard.
        var subscriptionExists = MasterEntities.EFSubscribes.Any(s => s.UserID == subscription.UserID &&
                                                                      s.FavouriteID == subscription.FavouriteID &&
                                                                      s.DashboardID == subscription.DashboardID);

        if (subscriptionExists)
        {
                var validationResult = new List<Message>
                {
                    new Message("SUBSCRIPTION_MUST_BE_UNIQUE")
                };
            // The report is keyed by whichever target ID is set.
            throw new NotValidException(new Report(nameof(Subscribe), (subscription.FavouriteID ?? subscription.DashboardID).ToString(), validationResult));
        }
    }

    private void Authorise(EFSubscribe subscription)
    {
        Authoriser.Authorise(subscription);
    }

    private static void AddUnsubscribeToken(Subscribe model)
    {
        // Generates a token of at least 30 characters with no special characters.
        model.UnsubscribeToken = PasswordGenerator
            .Build()
            .MinLength(30)
            .CustomerFacing(true)
            .UseSpecialCharacters(false)
            .Generate();
    }

    private SubscriptionType GetSubscriptionType(EFSubscribe subscribe)
    {
        // Relies on Validate's exactly-one rule: no FavouriteID means a dashboard subscription.
        return subscribe.FavouriteID.HasValue ? 
            SubscriptionType.Favourite : 
            SubscriptionType.Dashboard;
    }

    private List<SubscriptionChanged> CalculateFieldChanged(EFSubscribe oldSubscribe, Subscribe newSubscribe)
    {
        var subscriptionChanged = new List<SubscriptionChanged>();

        // Type is compared as a string; schedule fields are compared after parsing both schedule
        // JSON strings, with booleans shown as Yes or No.
        CreateChangedList("Type", oldSubscribe.Type, newSubscribe.Type, subscriptionChanged);
        var oldScheduleJson = SubscribeSchedule.FromJson(oldSubscribe.ScheduleJSON);
        var updatedScheduleJson = SubscribeSchedule.FromJson(newSubscribe.ScheduleJSON);
        CreateChangedList("Frequency", oldScheduleJson.Frequency, updatedScheduleJson.Frequency, subscriptionChanged);
        CreateChangedList("DayOfMonth", oldScheduleJson.DayOfMonth.ToString(), updatedScheduleJson.DayOfMonth.ToString(), subscriptionChanged);
        CreateChangedList("Time", oldScheduleJson.Time.ToString(), updatedScheduleJson.Time.ToString(), subscriptionChanged);
        CreateChangedList("SuppressOnEmptyResult", oldScheduleJson.SuppressOnEmptyResult ? "Yes" : "No", updatedScheduleJson.SuppressOnEmptyResult ? "Yes" : "No", subscriptionChanged);

        return subscriptionChanged;
    }

    private void CreateChangedList(string fieldName, string old, string updated, List<SubscriptionChanged> subscriptionChanged)
    {
        // Ordinal string equality, so unchanged values or two nulls add nothing.
        if (old == updated)
        {
            return;
        }
        
        subscriptionChanged.Add(new SubscriptionChanged
        {
            FieldChanged = fieldName,
            NewValue = updated,
            OldValue = old
        });
    }
}

/// <summary>
/// One changed field for audit logging, with the old and new values held as text.
/// </summary>
public class SubscriptionChanged
{
    public string FieldChanged { get; set; }
    public string OldValue { get; set; }
    public string NewValue { get; set; }
}
