using static Dorlavex.Constants.ProfileSettings;

namespace Dorlavex.Master.Constants;

/// <summary>
/// Names of the profile rights the user contexts check with IsAuthorised; the same names as
/// Dorlavex.Constants.ProfileSettings.
/// </summary>
public static class Constant
{
    public const string Administration_AllUsers = ADMINISTRATION_USERS;
    public const string Administration_UsersInSameGroup = ADMINISTRATION_USERS_GROUP;
    public const string Administration_UsersInSameTerritory = ADMINISTRATION_USERS_TERRITORY;
    public const string Administration_UsersInSameTeam = ADMINISTRATION_USERS_TEAM;
    public const string BudgetingAndForecasting = BUDGETING_AND_FORECASTING;
    public const string ShareWithUsers = AUTHORISATION_SHARE_WITH_USERS;
    public const string ExternalLinks = EXTERNAL_LINKS;
}
