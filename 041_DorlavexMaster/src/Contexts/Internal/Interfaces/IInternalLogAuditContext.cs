/*
 * Internal audit logging layered on ILogAuditContext. Each method records one kind of change,
 * taking the affected entity or model. Most methods also take the IAuthorisationRequestor who made
 * the change, and in some of them it is optional.
 */
using Dorlavex.Master.Constants;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models.Users;
using Dorlavex.Sync.Entities;
using Dorlavex.SharedModels;

namespace Dorlavex.Master.Contexts.Internal.Interfaces;

internal interface IInternalLogAuditContext : ILogAuditContext
{
    /// <summary>
    /// Database-added takes the Models.Database model, while the removed and restriction-updated
    /// variants take the EFDatabase entity, so callers must hold the matching type.
    /// </summary>
    void AddUserDatabaseAddedLog(EFUser changedUser, Models.Database database, IAuthorisationRequestor userMakingChange);

    void AddUserDatabaseRemovedLog(EFUser changedUser, EFDatabase database, IAuthorisationRequestor userMakingChange);

    void AddUserDatabaseRestrictionUpdatedLog(EFUser changedUser,
        EFDatabase database,
        string existingRestriction,
        string newRestriction,
        IAuthorisationRequestor userMakingChange);

	/// <summary>
	/// rowsAffected defaults to null when no count is passed.
	/// </summary>
	void LogCustomActionRan(string customActionName, EFDatabase database, int? rowsAffected = null);

    void LogDashboardDeleted(IAuthorisationRequestor user, Dashboard dashboard);
	void LogDatabaseDelete(IAuthorisationRequestor user, EFDatabase database);
    /// <summary>
    /// Only the dashboard and the field name are required; the old value, the new value and the
    /// requestor default to null.
    /// </summary>
    void LogDashboardUpdate(Dashboard dashboard, string fieldName, string oldValue = null, string newValue = null, IAuthorisationRequestor userMakingChange = null);
    /// <summary>
    /// LogExternalIDExpiresOnUpdated is overloaded for Dashboard and Favourite with nullable
    /// DateTime values, but LogExternalIDUpdated exists here only for Favourite.
    /// </summary>
    void LogExternalIDExpiresOnUpdated(Dashboard dashboard, System.DateTime? oldValue = null, System.DateTime? newValue = null, IAuthorisationRequestor userMakingChange = null);
    void LogExternalIDUpdated(Favourite favourite, string oldValue = null, string newValue = null, IAuthorisationRequestor userMakingChange = null);
    void LogExternalIDExpiresOnUpdated(Favourite favourite, System.DateTime? oldValue = null, System.DateTime? newValue = null, IAuthorisationRequestor userMakingChange = null);
    void LogFavouriteDeleted(IAuthorisationRequestor user, Favourite favourite);
    /// <summary>
    /// Identifies the signed-out user through IUserIdentifier rather than EFUser, and the requestor
    /// is optional.
    /// </summary>
    void LogForceSignOut(IUserIdentifier userSignedOut, IAuthorisationRequestor userMakingChange = null);
    void LogPasswordChange(EFUser changedUser, IAuthorisationRequestor userMakingChange = null);
    void LogSyncSourceCreated(IAuthorisationRequestor user, EFSource source);
    void LogSyncSourceDeleted(IAuthorisationRequestor user, EFSource source);
    /// <summary>
    /// The user created, deleted and field-updated methods take no requestor parameter.
    /// </summary>
    void LogUserCreated(EFUser user);
    void LogUserDeleted(EFUser user);
    void LogUserFieldUpdated(EFUser user, string fieldName, string oldValue, string newValue);

	/// <summary>
	/// All three subscription methods take a SubscriptionType beside the EFSubscribe. The update
	/// variant also takes the changed field name and the old and new schedule strings.
	/// </summary>
	void LogSubscriptionDeleted(IAuthorisationRequestor user, EFSubscribe subscribe,
		MasterConstants.SubscriptionType subscriptionType);

	void LogSubscriptionCreated(IAuthorisationRequestor user, EFSubscribe subscribe,
		MasterConstants.SubscriptionType subscriptionType);

	void LogSubscriptionUpdated(IAuthorisationRequestor user, EFSubscribe subscribe,
		string fieldChanged,
		string existingSchedule, string newSchedule,
		MasterConstants.SubscriptionType subscriptionType);
}
