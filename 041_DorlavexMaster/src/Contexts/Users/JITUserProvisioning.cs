using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Caches;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Users;
using Dorlavex.Master.Values;
using Shared.Exceptions;
using Shared.Extensions;


namespace Dorlavex.Master.Contexts.Users
{
    public class JITUserProvisioning
    {

        /// <summary>
        /// Takes a list of claims and ensures that one exists in Dorlavex' master DB.
        /// If it doesn't exist it will create the user either with the default user template or everything available.
        /// </summary>
        /// <param name="username">Login username, currently this is constructed of a user ID and customer account</param>
        /// <param name="claims">User's SAML claims from IdP which will have some details about the user to identify</param>
        public static Result<IUserIdentifier> ProvisionUserForLogin(
            string username,
            IEnumerable<Claim> claims,
            MasterContext master)
        {

            // Null claims are treated as empty, so every lookup below returns null rather than
            // throwing.
            claims = claims ?? new Claim[0];

            var localUser = new User
            {
                Username = username.Trim(),
                Name = GetDisplayNameFromClaims(claims),
                Email = FirstMatchingClaimValue(claims, EmailClaimNames),
                Phone = FirstMatchingClaimValue(claims, "phone"),
                Mobile = FirstMatchingClaimValue(claims, "mobile"),
                Group = FirstMatchingClaimValue(claims, "group"),
                Territory = FirstMatchingClaimValue(claims, "territory"),
                Team = FirstMatchingClaimValue(claims, "team"),
                Password = null,
                IsLDAPAuthenticated = false,
                IsSSOAuthenticated = true,
            };


            //Check for any usings of the dorlavexUserTemplate claim and fall back to either a system one or a custom userTemplate.
            var userTemplateUsername =
                claims.SingleOrDefault((c) =>
                        c.Type == "dorlavexUserTemplate")
                    ?.Value.NullIfWhiteSpace()
                ?? master.SystemSettingsRepository.DefaultUserTemplate;


            // Any exception while provisioning, including an invalid template, becomes a failed
            // Result carrying its message.
            try
            {
                // A non-blank template claim is used first, then the system default template; if
                // both are blank the user gets the Viewer defaults.
                return Result.Success((IUserIdentifier)(!string.IsNullOrWhiteSpace(userTemplateUsername)
                    ? ProvisionWithUserTemplate(userTemplateUsername, localUser, master)
                    : ProvisionWithDefaults(localUser, master)));
            }
            catch (Exception ex)
            {
                return Result.Failure<IUserIdentifier>("Failed to create user from SSO login with exception: " + ex.Message);
            }
        }

        private static IUserIdentifier ProvisionWithDefaults(User localUser, MasterContext master)
        {
            //Set the users profile to viewer if it exists.
            localUser.ProfileID = master.Profiles.FindEntityByName("Viewer")?.ID;
            //Set the users product license to Viewer so they can launch viewer if possible.
            localUser.DorlavexLicence = "Viewer";


            master.Users.Create(localUser, false);
            return localUser;
        }

        private static IUserIdentifier ProvisionWithUserTemplate(
            string userTemplateUsername,
            User attributesToKeep,
            MasterContext master)
        {
            //Find the user template user in the database
            User dorlavexTemplateUser = null;

            try
            {
                // The lookup and the IsTemplate check share one try block, so a missing user and a
                // non-template user both produce the same language message.
                dorlavexTemplateUser = master.Users.WithoutAuth_GetByUserName(userTemplateUsername);

                //Make sure the user is actually a template user.
                if (!dorlavexTemplateUser.IsTemplate)
                {
                    throw new NotValidException();
                }
            }
            catch (Exception ex)
            {
                if (ex is NotFoundException || ex is NotValidException)
                {
                    throw new Exception(Dorlavex.MultiLingual.LanguageResources.Language.ProvidedUserTemplateIsNotValid);
                }

                // Other exceptions are rethrown unchanged, keeping their original type and stack.
                throw;
            }

            // The template's ID is wrapped so the clone bypasses authorisation; attributesToKeep
            // carries the claim-derived fields onto the copy.
            return master.Users.Clone(AdministrableUserId.FromBypassAuth(dorlavexTemplateUser.ID),
                attributesToKeep, true, true, true, false, false);
        }

        #region Sync

        public static Result SyncUserWithClaims(int userId, IEnumerable<Claim> claims, MasterContext master)
        {
            // This runs outside the try block, so a missing user surfaces as an exception and not
            // as a failed Result.
            var user = master.Users.WithoutAuth_GetByID(userId);

            var cache = ExpressionCache.Instance;

            try
            {
                // The non-short-circuit | makes every setter run, so every field is updated even
                // after an earlier one has reported a change.
                var hasUpdates =
                    //We're always going to be updating the users name if there is one in the IdP store
                    cache.SetIfNotNullOrEmptyString(
                        () => user.Name,
                        GetDisplayNameFromClaims(claims)) |
                    //All following field will just be set to the value if the field is null or whitespace
                    cache.SetIfNotNullOrEmptyString(
                        () => user.Email,
                        FirstMatchingClaimValue(claims, EmailClaimNames)) |
                    cache.SetIfNotNullOrEmptyString(
                        () => user.Phone,
                        FirstMatchingClaimValue(claims, "phone")) |

                    cache.SetIfNotNullOrEmptyString(
                        () => user.Mobile,
                        FirstMatchingClaimValue(claims, "mobile")) |


                    cache.SetIfNotNullOrEmptyString(
                        () => user.Group,
                        FirstMatchingClaimValue(claims, "group")) |


                    cache.SetIfNotNullOrEmptyString(
                        () => user.Territory,
                        FirstMatchingClaimValue(claims, "territory")) |


                    cache.SetIfNotNullOrEmptyString(
                        () => user.Team,
                        FirstMatchingClaimValue(claims, "team"));

                // Users who already existed, for example from LDAP, are marked as SSO users on
                // their first SSO login.
                var needsSSOFlag = !user.IsSSOAuthenticated;
                if (needsSSOFlag)
                {
                    user.IsSSOAuthenticated = true;
                    hasUpdates = true;
                }

                // The user is saved only when something has changed, so a login with the same data
                // does no write.
                if (hasUpdates)
                {
                    master.Users.Update(user, false);
                }
            }
            catch (Exception ex)
            {
                return Result.Failure(ex.Message);
            }

            return Result.Success();
        }

        #endregion


        #region Predefined Claim Names
        //To support multiple sources of varying-cased claim names we just define a list of claim aliases for each piece of user info.
        //We're not using any kind of case insensitive string parsing as it's relatively rare for different parties to use different cases.
        private static readonly string[] EmailClaimNames = new[] { "email", "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress" };
        private static readonly string[] DisplayNameClaims = new[] { "displayName", "http://schemas.microsoft.com/identity/claims/displayname", "name", "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name" };
        private static readonly string[] FirstNameClaims = new[] { "firstName", "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/givenname" };
        private static readonly string[] LastNameClaims = new[] { "lastName", "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/surname" };

        #endregion

        #region Helper Methods


        
        /// <summary>
        /// Finds the first matching claim in an immutable list of claims.
        /// It will progress through the order provided and find the first. 
        /// Null if none are found.
        /// </summary>
        /// <param name="claims">List of claims to search from.</param>
        /// <param name="claimNames">Claims to search for from highest priority to lowest.</param>
        /// <returns>Value of first matching claim.</returns>
        private static string FirstMatchingClaimValue(IEnumerable<Claim> claims, params string[] claimNames)
        {

            foreach(var claimName in claimNames)
            {
                // Claim types are matched by exact, case-sensitive comparison, and aliases are
                // tried in the order given.
                var claim = claims.FirstOrDefault((c) => c.Type == claimName);

                if(claim != null)
                {
                    // The first alias found wins even when its value is blank, so a later alias is
                    // never tried: a blank "email" claim hides a filled schema email claim.
                    return claim.Value.NullIfWhiteSpace();
                }

            }
            return null;
        }

        /// <summary>
        /// Finds our standard display name claims in the expected order of priority.
        /// Falls back on the combination of First + Last name if display name isn't present.
        /// </summary>
        /// <param name="claims"></param>
        /// <returns></returns>
        private static string GetDisplayNameFromClaims(IEnumerable<Claim> claims)
        {
            // If only the first name is present, the result is "Ann " with a trailing space; only
            // when both names are missing does the string become null.
            return FirstMatchingClaimValue(claims, DisplayNameClaims)
                   //Fall back to just concatinating the first and last name together
                   ?? string.Join(" ", FirstMatchingClaimValue(claims, FirstNameClaims), FirstMatchingClaimValue(claims, LastNameClaims)).NullIfWhiteSpace();
        }
        #endregion

    }
}
