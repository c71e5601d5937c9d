namespace Dorlavex.Cloud.Constants
{
    /// <summary>
    /// The profile settings that gate the organisation screens, split into roles (a whole
    /// administration area) and actions (one operation on an organisation).
    /// </summary>
    public static class RoleAndActionConstants
    {
        public static class Role
        {
            public const string Administration_Organisations = ProfileSettings.ADMINISTRATION_ORGANISATIONS;
        }

        public static class Action
        {
            public const string Organisation_Delete = ProfileSettings.ORGANISATION_DELETE;
            public const string Organisation_Licence = ProfileSettings.ORGANISATION_LICENCE;
            public const string Organisation_Update = ProfileSettings.ORGANISATION_UPDATE;
            public const string Organisation_Update_Group = ProfileSettings.ORGANISATION_UPDATE_GROUP;
        }
    }
}
