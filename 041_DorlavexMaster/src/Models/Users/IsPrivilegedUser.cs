
/*
 * Decides whether a user is privileged: anonymous users never are, otherwise the super user name
 * check or an exact, case-sensitive "Partner" licence string grants it.
 */
namespace Dorlavex.Master.Models.Users
{
    class IsPrivilegedUser
    {
        public static bool Check(IUserIdentifier userIdentifier, Helpers.LicenceRequestValidation.ILicencedUser userLicense)
        {
            if (userIdentifier is Entities.AnonymousAuthorisationUser)
            {
                return false;
            }

            return IsDorlavexSuperUser.Check(userIdentifier) || userLicense.DorlavexLicence == "Partner";
        }
        internal static bool Check(Entities.IAuthorisationUser userEntity)
        {
            // The entity serves as both identifier and licence source.
            return Check((IUserIdentifier)userEntity, userEntity);
        }
    }


}
