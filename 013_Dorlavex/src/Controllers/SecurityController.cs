using Autofac;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security;
using NLog;
using Dorlavex.Branding;
using Dorlavex.Cloud;
using Dorlavex.Constants;
using Dorlavex.Extensions;
using Dorlavex.Loggers;
using Dorlavex.Loggers.Security;
using Dorlavex.Master;
using Dorlavex.Master.Authorisers;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Login;
using Dorlavex.Master.Contexts.Logging;
using Dorlavex.Master.Contexts.Users;
using Dorlavex.Master.Extensions;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Users;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Security;
using Dorlavex.Master.Values;
using Dorlavex.Models.Hangfire.HealthCheckComponents.Requests;
using Dorlavex.Models.Master;
using Dorlavex.Models.Rebates;
using Dorlavex.Models.Security;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Security;
using Dorlavex.Security.Filters;
using Dorlavex.UserEmails;
using Dorlavex.ViewModels.Security;
using Shared;
using Shared.App;
using Shared.App.Session;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Models;
using Shared.Security;
using Shared.Web.Extensions;
using Shared.Web.Security;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http.ModelBinding;
using System.Web.Mvc;
using System.Web.Security;

namespace Dorlavex.Controllers
{
    /// <summary>
    /// This class exposes security endpoints
    /// </summary>
    [AllowAnonymous]
    public class SecurityController : Base2Controller
    {
        /// <summary>
        /// Lifetime of the authentication cookie set in IdentitySignin, counted from the moment of
        /// sign-in: 720 minutes is 12 hours.
        /// </summary>
        const int SESSION_DURATION_MINUTES = 720;
        /// <summary>
        /// Returned as the message by GetUserRebatesAccessStatus on either kind of denial; it is a
        /// resource key, not translated text.
        /// </summary>
        const string UNAUTHORISED_MESSAGE_KEY = "YouAreUnauthorisedToAccessRebates";

        /// <summary>
        /// Null until CreateNewSessionID runs inside EndSession. Authenticated reads it before
        /// Session.SessionID, so a sign-in that follows EndSession in the same request records the
        /// newly issued ID rather than the abandoned one.
        /// </summary>
        string newSessionID;
        readonly IBrandProvider _brandProvider;

        /// <summary>
        /// One static logger shared by every instance; it is also passed to LoginLogger.ForRequest
        /// so login events reach NLog as well as the security logger.
        /// </summary>
        static NLog.ILogger Logger { get; } = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Creates a new instance of <see cref="SecurityController"/>
        /// </summary>
        /// <param name="container"></param>
        /// <param name="licenceSettings"></param>
        /// <param name="sessionContext"></param>
        /// <param name="securityLogger"></param>
        /// <param name="systemSettings"></param>
        /// <param name="isCloudy"></param>
        /// <param name="currentSession"></param>
        /// <param name="emailNotification"></param>
        /// <param name="sendResetPasswordEmail"></param>
        /// <param name="sendAccountTimeoutEmail"></param>
        /// <param name="organisationProvider"></param>
        /// <param name="passwordLoginFlowContext"></param>
        /// <param name="userLoginAttemptContext"></param>
        /// <param name="brandProvider"></param>
        /// <param name="userContext"></param>
        /// <param name="userAuthoriser"></param>
        public SecurityController(
            IComponentContext container,
            ILicenceSettingContext licenceSettings,
            ISessionContext sessionContext,
            ISecurityLogger securityLogger,
            ISystemSettingRepository systemSettings,
            IIsCloudy isCloudy,
            ICurrentSession currentSession,
            IUserDetailsEmailNotifier emailNotification,
            ISendResetPasswordEmail sendResetPasswordEmail,
            ISendAccountTimeoutEmail sendAccountTimeoutEmail,
            IOrganisationProvider organisationProvider,
            IPasswordLoginFlowContext passwordLoginFlowContext,
            IUserLoginAttemptContext userLoginAttemptContext,
            IBrandProvider brandProvider,
            IUserContext userContext,
            IUserAuthoriser userAuthoriser)
        {
            // Each injected service goes into a get-only property. The brand provider alone is
            // kept in a field, which PopulateViewBagForFooter and CompanyWebsite read.
            this.Container = container;
            this.LicenceSettings = licenceSettings;
            this.SessionContext = sessionContext;
            this.SecurityLogger = securityLogger;
            this.SystemSettingsRepository = systemSettings;
            this.IsCloudy = isCloudy;
            this.CurrentSession = currentSession;
            this.EmailNotification = emailNotification;
            this.SendResetPasswordEmail = sendResetPasswordEmail;
            this.SendAccountTimeoutEmail = sendAccountTimeoutEmail;
            this.OrganisationProvider = organisationProvider;
            this.PasswordLoginFlowContext = passwordLoginFlowContext;
            this.UserLoginAttemptContext = userLoginAttemptContext;
            _brandProvider = brandProvider;
            this.UserContext = userContext;
            this.UserAuthoriser = userAuthoriser;
        }

        IOrganisationProvider OrganisationProvider { get; }
        IUserDetailsEmailNotifier EmailNotification { get; }

        /// <summary>
        /// Looked up from the current OWIN context on every access, so it can be used only while a
        /// request is in progress; IdentitySignin, IdentitySignout and ExternalSignInCallback go
        /// through it.
        /// </summary>
        IAuthenticationManager AuthenticationManager
        {
            get
            {
                return HttpContext.GetOwinContext().Authentication;
            }
        }

        /// <summary>
        /// Used only to resolve IProfileSettingContext on demand inside GetUserRebatesAccessStatus.
        /// </summary>
        IComponentContext Container { get; }
        ILicenceSettingContext LicenceSettings { get; }
        ISessionContext SessionContext { get; }
        ISecurityLogger SecurityLogger { get; }
        ISendResetPasswordEmail SendResetPasswordEmail { get; }
        ISendAccountTimeoutEmail SendAccountTimeoutEmail { get; }
        ISystemSettingRepository SystemSettingsRepository { get; }
        IIsCloudy IsCloudy { get; }
        ICurrentSession CurrentSession { get; }
        IPasswordLoginFlowContext PasswordLoginFlowContext { get; }
        IUserLoginAttemptContext UserLoginAttemptContext { get; }
        IUserContext UserContext { get; }
        IUserAuthoriser UserAuthoriser { get; }

        /// <summary>
        /// This endpoint is used to modify a user's password
        /// </summary>
        /// <param name="changePasswordModel">
        ///     A structure containing login details for the requesting app's claimed user
        /// </param>
        /// <returns>
        /// A <see cref="JsonResult"/> containing failure reason as a JSON property if failed, empty JSON response if successful
        /// </returns>
        [HttpPost]
        public JsonResult ChangePassword(ChangePasswordModel changePasswordModel)
        {
            // The checks run in a fixed order and the first one that fails returns JSON with
            // success false and a localised message. Success returns an empty JSON object with no
            // success property, and any exception becomes an ExceptionResult.
            try
            {
                // If master.User is null, reading user.IsSSOAuthenticated below throws, and the
                // catch turns that into an ExceptionResult.
                var user = master.User;
                string currentPassword = changePasswordModel.CurrentPassword;
                string newPassword = changePasswordModel.NewPassword;
                string confirmPassword = changePasswordModel.ConfirmPassword;

                // While enhanced SAML security is on, a user who signs in through SSO cannot set a
                // local password here.
                if (SystemSettingsRepository.Enhanced_Saml_Security && user.IsSSOAuthenticated)
                {
                    return Json(new
                    {
                        success = false,
                        message = "Cannot change password for SSO user while SAML is forced."
                    });
                }

                // Wraps the integer ID in the UserId value type that both the authoriser and
                // UserContext.SetPassword take.
                var userId = Dorlavex.Identity.UserId.From(user.ID);
                if (!UserAuthoriser.UserCanChangeTheirOwnPassword(userId))
                {
                    return Json(new
                    {
                        success = false,
                        message = Language.YouAreNotAuthorised
                    });
                }

                // The current password is checked before the new passwords are compared, so a
                // wrong current password is reported first even when the new pair also mismatches.
                if (!user.Authenticate(AppContext, currentPassword))
                {
                    return Json(new
                    {
                        success = false,
                        message = Language.YourCurrentPasswordIsIncorrect
                    });
                }

                if (newPassword != confirmPassword)
                {
                    return Json(new
                    {
                        success = false,
                        message = Language.YourNewAndConfirmPasswordsDoNotMatch
                    });
                }

                // The new password is tried against the stored credentials; if it authenticates,
                // it is the same as the current password and is rejected.
                if (user.Authenticate(AppContext, newPassword))
                {
                    return Json(new
                    {
                        success = false,
                        message = Language.ThisIsYourCurrentPassword
                    });
                }

                // The policy check receives the username together with the candidate password.
                if (!SystemSettingsRepository.IsPasswordValid(newPassword, user.Username))
                {
                    return Json(new
                    {
                        success = false,
                        message = Language.PasswordDoesNotConformToThePasswordPolicy
                    });
                }

                // The password is set and the change-log entry added before the single
                // SaveChanges. The email is sent only after saving returns, so if saving throws,
                // the catch returns an error and no notice goes out.
                UserContext.SetPassword(userId, newPassword);
                master.AddPasswordChangeLog(user);
                master.SaveChanges();

                // The greeting uses Name, or falls back to Username when Name is blank.
                EmailNotification.EmailPasswordHasChanged(user.Email, string.IsNullOrWhiteSpace(user.Name) ? user.Username : user.Name, user.Language);

                return Json(new
                {
                });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// The endpoint is used to display the change password page
        /// </summary>
        /// <returns>
        /// An <see cref="ActionResult"/> for the change password page
        /// </returns>
        [HttpGet]
        public ActionResult ExpiredPassword()
        {
            // The token is checked only when the service is reachable, so ViewBag.IsValidToken
            // stays unset on a connection failure; the user ID that comes out of the check is not
            // used here.
            if (IsConnectedAndPopulateViewBag())
            {
                int? userID;
                ViewBag.IsValidToken = PasswordLoginFlowContext.IsPasswordExpiryTokenValid(Request["Token"], out userID);
            }
            PopulateViewBagForFooter();

            return View();
        }

        /// <summary>
        /// This endpoint is used to perform an expired password change
        /// </summary>
        /// <param name="expiredPasswordModel">
        ///     A structure containing expired password details for the user
        /// </param>
        /// <returns>
        /// An <see cref="ActionResult"/> to return if the attempted sign in is successful
        /// </returns>
        [HttpPost]
        public ActionResult ExpiredPassword(ExpiredPasswordModel expiredPasswordModel)
        {
            // Both flags are reset at the start so the view never shows an error left over from an
            // earlier step of this request.
            try
            {
                ViewBag.IsException = false;
                ViewBag.IsError = false;

                PopulateViewBagForFooter();

                string username = expiredPasswordModel.Username;
                string currentPassword = expiredPasswordModel.CurrentPassword;
                string newPassword = expiredPasswordModel.NewPassword;
                string confirmPassword = expiredPasswordModel.ConfirmPassword;
                string token = expiredPasswordModel.Token;

                // An unknown username returns the bare view with no model error. SingleOrDefault
                // throws if two users share the name, and the catch below shows that on the page.
                var userToSignIn = master.Users.SingleOrDefault(u => u.Username == username);

                if (userToSignIn == null)
                {
                    return View();
                }

                int? userID;
                // The token must be valid and must belong to the named user. When validation
                // fails, the || short-circuits, so userID.Value is read only after a successful
                // validation.
                if (!PasswordLoginFlowContext.IsPasswordExpiryTokenValid(token, out userID) ||
                   userToSignIn.ID != userID.Value)
                {
                    ModelState.AddModelError("", Language.MissingInvalidOrExpiredSecurityToken);
                    return View();
                }

                // A locked account is refused before any password is examined.
                if (userToSignIn.IsLocked)
                {
                    ModelState.AddModelError("", Language.AccountIsLockedContactYourAdministratorToUnlockTheAccount);
                    return View();
                }

                if (string.IsNullOrWhiteSpace(currentPassword))
                {
                    ModelState.AddModelError("", Language.CurrentPasswordIsRequired);
                    return View();
                }

                // The current password must still authenticate: an expired password remains the
                // stored one until it is replaced.
                if (!userToSignIn.Authenticate(AppContext, currentPassword))
                {
                    ModelState.AddModelError("", Language.YourCurrentPasswordIsIncorrect);
                    return View();
                }

                if (string.IsNullOrWhiteSpace(newPassword))
                {
                    ModelState.AddModelError("", Language.NewPasswordIsRequired);
                    return View();
                }

                if (string.IsNullOrWhiteSpace(confirmPassword))
                {
                    ModelState.AddModelError("", Language.ConfirmPasswordIsRequired);
                    return View();
                }

                if (newPassword != confirmPassword)
                {
                    ModelState.AddModelError("", Language.YourNewAndConfirmPasswordsDoNotMatch);
                    return View();
                }

                // Rejects a new password that equals the expired one, because it would
                // authenticate against the stored credentials.
                if (userToSignIn.Authenticate(AppContext, newPassword))
                {
                    ModelState.AddModelError("", Language.ThisIsYourCurrentPassword);
                    return View();
                }

                if (!SystemSettingsRepository.IsPasswordValid(newPassword, userToSignIn.Username))
                {
                    ModelState.AddModelError("", Language.PasswordDoesNotConformToThePasswordPolicy);
                    return View();
                }

                // SetPasswordNoAuth is used because no one is signed in yet. The change log names
                // the user as both subject and actor, and the expiry token is removed before the
                // one SaveChanges.
                UserContext.SetPasswordNoAuth(userToSignIn, newPassword);
                master.AddPasswordChangeLog(userToSignIn, userToSignIn);
                PasswordLoginFlowContext.RemovePasswordExpiryToken(token);
                master.SaveChanges();

                // The language comes from the user's stored value, or from the DefaultLanguage
                // setting when the user has none.
                SetLanguageCookieAndThreadCultureAndUpdateUser(userToSignIn);

                // Signs in without a persistent cookie and with the SignIn action as return URL.
                // Return redirects there, and the SignIn GET then finds an authenticated request
                // with a live session and sends it on to Home because no returnUrl is given.
                return CompleteSignInForAuthenticatedRegularUser(userToSignIn, false, Url.Action("SignIn"), userToSignIn.Language, userToSignIn.Timezone);
            }
            catch (Exception ex)
            {
                // The exception text and any inner exception text are shown to the anonymous
                // visitor on the page.
                ViewBag.IsException = true;
                ViewBag.Exception = ex.Message;
                ViewBag.InnerException = ex.InnerException != null ? ex.InnerException.Message : "";
                return View();
            }
        }

        /// <summary>
        /// This endpoint is used to start signing in with the configured external (SAML) identity provider
        /// </summary>
        /// <returns>
        /// A <see cref="ActionResult"/> challenging the identity provider or redirecting to the sign in page
        /// </returns>
        [HttpPost]
        public ActionResult ExternalSignIn(string returnUrl, string provider = "SamlViaAuthServices")
        {
            // ViewBag does not survive a redirect, so the connection error is copied into
            // TempData, where the SignIn GET shows it as a model error.
            if (!IsConnectedAndPopulateViewBag())
            {
                ExtractErrorOrExceptionToTempData();
                return RedirectToAction("SignIn", new { returnUrl = returnUrl });
            }

            // Drops the cached organisation for this subdomain so that later lookups in this flow
            // read it afresh.
            if (IsCloudy.Is)
            {
                Dorlavex.Models.Master.Cloudy.ClearCachedOrganisation(CurrentSession.Subdomain);
            }

            // An already authenticated request skips the identity provider and goes straight to
            // the validated return URL.
            if (Request.IsAuthenticated)
            {
                return Return(returnUrl);
            }

            // The SAML manager is created once per request; if its identity provider is not
            // configured, the user is sent back to sign-in with an error instead of being
            // challenged.
            var manager = PerRequestSAMLRolesManager.GetOrCreate();

            if (!manager.IdentityProvider.IsConfigured)
            {
                SecurityLogger.SAML.Error("SAML is not configured.");
                TempData["SamlErrorMessage"] = Language.ThereIsAnIssueWithTheSsoConfigurationPleaseContactYourAdministrator;
                return RedirectToAction("SignIn", new { returnUrl = returnUrl });
            }

            // The auth environment is set up before the challenge result is returned. The callback
            // URL carries returnUrl, so the return target survives the trip through the identity
            // provider.
            manager.SetUpAuthEnvironment();
            return new ChallengeResult(provider, Url.Action("ExternalSignInCallback", "Security", new { returnUrl = returnUrl }));
        }

        /// <summary>
        /// This endpoint is used to handle callback of signing in with SAML
        /// </summary>
        /// <returns>
        /// A <see cref="ActionResult"/> to send auth information
        /// </returns>
        public async Task<ActionResult> ExternalSignInCallback(string returnUrl)
        {
            // The same connection checks run again because the callback arrives as a new request
            // from the identity provider.
            if (!IsConnectedAndPopulateViewBag())
            {
                ExtractErrorOrExceptionToTempData();
                return RedirectToAction("SignIn", new { returnUrl = returnUrl });
            }

            // The licence is checked only on the callback, not before the challenge, so an invalid
            // licence is reported after the identity provider has already been visited.
            if (!LicenceSettings.IsLicenceKeyValid())
            {
                return ExceptionResult(new Exception(Language.LicenceKeyIsInvalid));
            }

            if (IsCloudy.Is)
            {
                Dorlavex.Models.Master.Cloudy.ClearCachedOrganisation(CurrentSession.Subdomain);
            }

            // OWIN returns null when no external identity came back from the provider, for example
            // when the SAML response was missing or could not be accepted.
            var externalLoginInfo = await AuthenticationManager.GetExternalLoginInfoAsync();
            if (externalLoginInfo == null)
            {
                SecurityLogger.SAML.Warning("Login information is incorrect. SAML configuration may be incorrect.");
                TempData["SamlErrorMessage"] = Language.SomethingWentWrongWithTheSignInAttemptPleaseTryAgainOrContactYourAdministrator;
                return RedirectToAction("SignIn", new { returnUrl = returnUrl });
            }

            // The identity provider's ProviderKey is used as the Dorlavex username.
            var username = externalLoginInfo.Login?.ProviderKey;
            // Failures and successes in this flow are logged with the SAML source and the current
            // request path.
            var loginLogger = LoginLogger.ForRequest(HttpContext, SecurityLogger, Logger, LoginSource.SAML, HttpContext.Request.Path);

            // If we can't find a user in Dorlavex, that user will be eligible for "Just In Time" new user creation
            var user = master.Users.SingleOrDefault(u => u.Username == username);

            // Falls back to an empty sequence so the claims.Any() call further down never runs on
            // null.
            var claims = externalLoginInfo?.ExternalIdentity?.Claims ?? Enumerable.Empty<Claim>();

            if (user == null)
            {
                // With just-in-time users enabled, a user is created from the claims and then
                // reloaded through Find by the new ID, so the rest of the method works with the
                // tracked entity.
                if (AppContext.Master.SystemSettingsRepository.JITUsersEnabled)
                {
                    var jitUserCreationResult = JITUserProvisioning.ProvisionUserForLogin(username, claims, AppContext.Master);

                    if (jitUserCreationResult.IsSuccess)
                    {
                        user = master.Users.Find(jitUserCreationResult.Value.ID);
                    }
                    else
                    {
                        SecurityLogger.SAML.Error("User creation via SSO login failed with exception: " + jitUserCreationResult.Error);
                        TempData["SamlErrorMessage"] = "Error creating user from new SSO login.";
                        return RedirectToAction("SignIn", new { returnUrl = returnUrl });
                    }
                }
                else
                {
                    // If the user is already signed in under a different account, end that session and carry on
                    if (Request.IsAuthenticated)
                    {
                        EndSession();
                    }

                    // The failure is logged under the provider's key, since no local user exists
                    // to attach it to.
                    loginLogger.LogFailedLoginDueToMissingUser(username);

                    TempData["SamlErrorMessage"] = Language.ErrorSigningInWithSso;

                    return RedirectToAction("SignIn", new { returnUrl = returnUrl });
                }
            }

            // Built from the stored ID and username, so the cookie and the session use the local
            // account values rather than the provider key.
            Shared.Web.Security.AppUserState appUserState = new Shared.Web.Security.AppUserState(user.ID, user.Username);

            // The built-in account can never be reached through SSO; the lower-cased comparison
            // also refuses other spellings of the same name.
            if (appUserState.Username.ToLower() == "dorlavex")
            {
                if (Request.IsAuthenticated)
                {
                    EndSession();
                }

                SecurityLogger.SAML.Warning("Unable to sign in as 'Dorlavex' user.");
                TempData["SamlErrorMessage"] = Language.SomethingWentWrongWithTheSignInAttemptPleaseTryAgainOrContactYourAdministrator;
                return RedirectToAction("SignIn", new { returnUrl = returnUrl });
            }

            // Template accounts cannot sign in. An existing session is ended with the message only
            // when the request is already authenticated.
            if (user.IsTemplate)
            {
                if (Request.IsAuthenticated)
                {
                    EndSession(Language.YouAreTryingToSignInWithATemplateUserAccount);
                }

                SecurityLogger.SAML.Warning("Unable to sign in with template user.");
                TempData["SamlErrorMessage"] = Language.YouAreTryingToSignInWithATemplateUserAccount;
                return RedirectToAction("SignIn", new { returnUrl = returnUrl });
            }

            // A locked account is turned away in the same way as a template account, with its own
            // message.
            if (user.IsLocked)
            {
                if (Request.IsAuthenticated)
                {
                    EndSession(Language.AccountIsLockedContactYourAdministratorToUnlockTheAccount);
                }

                SecurityLogger.SAML.Warning("Unable to sign in with locked user.");
                TempData["SamlErrorMessage"] = Language.AccountIsLockedContactYourAdministratorToUnlockTheAccount;
                return RedirectToAction("SignIn", new { returnUrl = returnUrl });
            }

            // Success is logged before the session decisions, so a request that ShouldReturn sends
            // straight on is still recorded as a successful login.
            loginLogger.LogSuccessfulLogin(user);

            // Passing the username means the request is sent on only if the current cookie already
            // belongs to this same user and its session record is still live.
            if (ShouldReturn(appUserState.Username))
            {
                return Return(returnUrl);
            }

            if (ShouldTerminateExistingSession(appUserState.Username))
            {
                // If the user is already signed in under a different account, end that session and carry on
                EndSession(Language.YouHaveBeenSignedOutYourSessionHasEndedOrYourAccountHasSignedInElsewhere);
            }

            // Language is applied before any claims sync, so a sync failure still leaves the
            // language cookie and culture set even though no sign-in follows.
            SetLanguageCookieAndThreadCultureAndUpdateUser(user);
                       
            // Profile details are updated from the claims only when syncing is enabled and the
            // provider sent at least one claim. On failure the user goes back to the sign-in page
            // with the sync error text.
            if (AppContext.Master.SystemSettingsRepository.SyncSSOUsersEnabled && claims.Any())
            {
                var result = JITUserProvisioning.SyncUserWithClaims(user.ID, claims, AppContext.Master);

                if (result.IsFailure)
                {
                    SecurityLogger.SAML.Error("Failed to sync user details from SSO login with error: " + result.Error + ".");
                    TempData["SamlErrorMessage"] = result.Error; // Hack? Provides user with feedback on above errors
                    return RedirectToAction("SignIn", new { returnUrl = returnUrl });
                }
            }

            // SSO sign-ins always request a persistent cookie.
            return Authenticated(appUserState, true, returnUrl);
        }

        /// <summary>
        /// Expects IsConnectedAndPopulateViewBag to have set IsError and IsException first. A
        /// general error wins over an exception message, and only one of them is copied.
        /// </summary>
        void ExtractErrorOrExceptionToTempData()
        {
            if (ViewBag.IsError && !string.IsNullOrEmpty(ViewBag.Error))
            {
                TempData["SamlErrorMessage"] = ViewBag.Error;
                return;
            }

            if (ViewBag.IsException && !string.IsNullOrEmpty(ViewBag.Exception))
            {
                TempData["SamlErrorMessage"] = ViewBag.Exception;
            }
        }

        /// <summary>
        /// The endpoint is used to display the forgotten password page
        /// </summary>
        /// <returns>
        /// An <see cref="ActionResult"/> for the forgotten password page
        /// </returns>
        [HttpGet]
        public ActionResult ForgottenPassword()
        {
            // The result is ignored: the page is rendered whether or not the service is reachable,
            // with whatever error the check put in ViewBag.
            IsConnectedAndPopulateViewBag();
            PopulateViewBagForFooter();

            ViewBag.PasswordChangeNotAllowed = SystemSettingsRepository.PasswordChangePrevention;

            return View();
        }

        /// <summary>
        /// This endpoint is used to send a password reset email
        /// </summary>
        /// <param name="username">
        ///     The username of the user requesting a password reset
        /// </param>
        /// <returns>
        /// An <see cref="ActionResult"/> for the forgotten password page
        /// </returns>
        [HttpPost]
        public ActionResult ForgottenPassword(string username)
        {
            // When the check has already redirected the response, an empty result is returned;
            // otherwise the sign-in view is shown with the error.
            if (!IsConnectedAndPopulateViewBag())
            {
                return EmptyResultOrSignInView();
            }

            try
            {
                ViewBag.IsException = false;
                ViewBag.PasswordChangeNotAllowed = SystemSettingsRepository.PasswordChangePrevention;
                PopulateViewBagForFooter();

                // A missing username is the only case that produces a model error; every other
                // outcome returns the same view.
                if (string.IsNullOrEmpty(username))
                {
                    ModelState.AddModelError("", Language.UsernameCannotBeBlank);
                    return View();
                }
                ViewBag.Username = username;

                // An unknown username returns the view without an error and without sending mail.
                var user = UserContext.FindUserByUsername(username);
                if (user == null)
                {
                    return View();
                }

                // Only the displayed username changes here; the lookup above has already run. The
                // Domain setting is appended exactly as stored, with no separator added.
                if (SystemSettingsRepository.IsLDAPConfigured && !username.Contains("@"))
                {
                    username = username + master["Domain"];
                }
                ViewBag.Username = username;

                // A user with no email address gets no token and no mail, yet sees the same page.
                if (!string.IsNullOrWhiteSpace(user.Email))
                {
                    int expiryHours;
                    // Link lifetime comes from PasswordResetLinkExpiryHours: for example "48"
                    // gives 48 hours, while a missing or non-numeric value gives 24.
                    if (!int.TryParse(master["PasswordResetLinkExpiryHours"], out expiryHours))
                    {
                        expiryHours = 24;
                    }

                    // The token is saved before the email is built, so the link that is mailed
                    // always refers to a stored token.
                    string resetToken = PasswordLoginFlowContext.CreateOrUpdatePasswordResetToken(
                        user.ID,
                        TimeSpan.FromHours(expiryHours));
                    master.SaveChanges();

                    var applicationUrl = AppContext.ApplicationUrl;
                    // The link base is the configured application URL only: the request's host is
                    // sent by the client, so a link built from it could carry the token elsewhere.
                    // With no URL configured this fails, and the page shows the error.
                    var baseUri = new Uri(applicationUrl);
                    var relativeUri = new Uri(Url.Action("ResetPassword", new { Token = resetToken.ToString() }), UriKind.Relative);
                    var resetUrl = new Uri(baseUri, relativeUri).ToString();

                    SendResetPasswordEmail.Send(new SendResetPasswordEmailConfig
                    {
                        Username = user.Username,
                        DisplayName = user.DisplayName(),
                        Language = user.Language,
                        EmailAddress = user.Email,
                        ResetLink = resetUrl,
                        ExpiryHours = expiryHours
                    });
                }

                return View();
            }
            catch (Exception ex)
            {
                // Any failure, including a missing ApplicationUrl or a mail error, is shown on the
                // same page.
                ViewBag.IsException = true;
                ViewBag.Exception = ex.Message;
                ViewBag.InnerException = ex.InnerException != null ? ex.InnerException.Message : "";

                return View();
            }
        }

        /// <summary>
        /// This endpoint is used to perform a NTLM Heartbeat
        /// </summary>
        /// <returns>
        /// A <see cref="ActionResult"/> 
        /// </returns>
        [HttpGet]
        public ActionResult Heartbeat()
        {
            // Does nothing beyond answering with an empty 200 response; the class-level
            // AllowAnonymous applies to it.
            return new EmptyResult();
        }

        /// <summary>
        /// The endpoint redirects an authenticated user elsewhere and assigns an anonymous user to the sign in page
        /// </summary>
        /// <returns>
        /// An <see cref="ActionResult"/> containing the appropriate redirection
        /// </returns>
        [HttpGet]
        public ActionResult Index()
        {
            // Anonymous visitors go to sign-in and authenticated ones go to Home; no
            // session-record check is made here.
            if (!Request.IsAuthenticated)
            {
                return RedirectToAction("SignIn", "Security");
            }

            return RedirectToAction("Index", "Home");
        }

        /// <summary>
        /// Checks if there is a connection
        /// </summary>
        /// <returns></returns>
        [NonAction]
        public bool IsConnectedAndPopulateViewBag()
        {
            // Returns true only when every check passes. On false, ViewBag holds IsError and
            // Error, or IsException with diagnostic details, or the response has already been
            // redirected. Unexpected exceptions are logged and rethrown.
            try
            {
                Dorlavex.Cloud.Models.Organisation organisation = null;
                ViewBag.IsException = false;
                ViewBag.IsError = false;

                // In cloud mode the cloud database is checked first, then the organisation for the
                // request's subdomain.
                if (IsCloudy.Is)
                {
                    if (!Dorlavex.Models.Master.Cloudy.IsConnected())
                    {
                        // Subdomain is read only to see whether it throws. For a localhost
                        // request, connection details from the cloud connection string and the
                        // process identity go to ViewBag; otherwise only the generic unavailable
                        // message is set.
                        try
                        {
                            var subdomain = CurrentSession.Subdomain;
                        }
                        catch (LocalhostCloudSubdomainException)
                        {
                            ViewBag.IsException = true;
                            ViewBag.Exception = "Can not establish connection to DorlavexCloud.";
                            var builder = new SqlConnectionStringBuilder(
                            Dorlavex.Models.Master.Cloudy.SqlConnectionString
                            );
                            ViewBag.Server = builder.DataSource;
                            ViewBag.Database = builder.InitialCatalog;
                            ViewBag.Username = builder.UserID;
                            ViewBag.Identity = WindowsIdentity.GetCurrent().Name;
                            return false;
                        }

                        ViewBag.IsError = true;
                        ViewBag.Error = Language.DorlavexIsCurrentlyUnavailable;
                        return false;
                    }
                    try
                    {
                        // A LocalhostCloudSubdomainException here becomes a plain error message
                        // rather than connection diagnostics.
                        organisation = Dorlavex.Models.Master.Cloudy.GetOrganisation(CurrentSession.Subdomain);
                    }
                    catch (LocalhostCloudSubdomainException ex)
                    {
                        ViewBag.IsError = true;
                        ViewBag.Error = ex.Message;
                        return false;
                    }

                    if (organisation == null)
                    {

                        string url = "";
                        using (var context = Dorlavex.Models.Master.Cloudy.GetCloudContext())
                        {
                            url = context.Settings.Dorlavex_URL.Value;
                        }

                        if (!string.IsNullOrWhiteSpace(url))
                        {
                            if (url.StartsWith("http://") || url.StartsWith("https://"))
                            {
                                Response.Redirect(url);
                                return false;
                            }
                        }
                        
                        Response.Redirect(CompanyWebsite());
                        return false;
                    }
                }

                // The master database is checked in both cloud and on-premises mode. Connection
                // details are revealed only for a localhost subdomain or a debug=true request
                // value.
                if (!Dorlavex.Models.Master.DorlavexMaster.IsConnected())
                {
                    if (HttpContext.Subdomain() == "localhost" || Request["debug"] == "true")
                    {
                        ViewBag.IsException = true;
                        ViewBag.Exception = "Can not establish connection to DorlavexMaster.";
                        try
                        {
                            var builder = Dorlavex.Models.Master.DorlavexMaster.SqlConnectionString();
                            ViewBag.Server = builder.DataSource;
                            ViewBag.Database = builder.InitialCatalog;
                            // With integrated security there is no user in the connection string,
                            // so the process identity is shown as the username.
                            ViewBag.Username = builder.IntegratedSecurity ? WindowsIdentity.GetCurrent().Name : builder.UserID;
                            ViewBag.Identity = WindowsIdentity.GetCurrent().Name;
                        }
                        catch (Exception ex)
                        {
                            ViewBag.InnerException = ex.Message;
                        }

                        return false;
                    }

                    ViewBag.IsError = true;
                    ViewBag.Error = Language.DorlavexIsCurrentlyUnavailable;
                    return false;
                }

                // Organisation state is checked in a fixed order: locked (shown as an upgrade),
                // then disabled, then an expired trial.
                if (IsCloudy.Is && organisation != null)
                {
                    if (organisation.IsLocked)
                    {
                        ViewBag.IsError = true;
                        ViewBag.Error = Language.TheSystemIsCurrentlyBeingUpgraded;
                        return false;
                    }

                    if (organisation.IsDisabled)
                    {
                        ViewBag.IsError = true;
                        ViewBag.Error = Language.ThisOrganisationIsDisabled;
                        // Contact information is best effort: any failure to read it is swallowed
                        // and the disabled message is still shown.
                        try
                        {
                            ViewBag.ContactInformation = Dorlavex.Models.Master.DorlavexMaster.Instance()["ContactInformation"];
                        }
                        catch
                        { }
                        ViewBag.Company = GetCompanyName();
                        return false;
                    }

                    if (organisation.TrialEnd != null)
                    {
                        if (organisation.TrialEnd.Value < DateTime.UtcNow)
                        {
                            ViewBag.IsError = true;
                            ViewBag.Error = Language.TheTrialHasExpired;
                            try
                            {
                                // The trial-expired image and link are also best effort and are
                                // skipped on error.
                                var pm = Dorlavex.Models.Master.DorlavexMaster.Instance();
                                ViewBag.ErrorImageURL = pm["TrialExpiredImageURL"];
                                ViewBag.ErrorTargetURL = pm["TrialExpiredTargetURL"];
                            }
                            catch { }
                            return false;
                        }
                        else
                        {
                            // Remaining days are floored: 2.7 days left gives 2 and "expires in 2
                            // days", 1.2 gives 1, and 0.5 gives 0, which shows the "about to
                            // expire" message instead.
                            int diff = Convert.ToInt32((Math.Floor((organisation.TrialEnd.Value - DateTime.UtcNow).TotalDays)));
                            if (diff >= 1)
                            {
                                ViewBag.Message = string.Format(Language.TheTrialExpiresIn_Days, diff);
                            }
                            else
                            {
                                ViewBag.Message = Language.TheTrialIsAboutToExpire;
                            }
                        }
                    }
                }

                // Company name and the forgotten-password email are set only on success;
                // PopulateViewBagForFooter fills them later if they are still null.
                ViewBag.Company = GetCompanyName();
                ViewBag.ForgottenEmail = ForgottenEmail();
                return true;
            }
            catch (Exception error)
            {
                Logger.Error(error, "Error occurred in IsConnected");
                throw;
            }
        }

        /// <summary>
        /// The endpoint is used to display the provide email page
        /// </summary>
        /// <returns>
        /// An <see cref="ActionResult"/> for the provide email page
        /// </returns>
        [HttpGet]
        public ActionResult ProvideEmail(string returnUrl)
        {
            // A user who already has an email is sent to returnUrl or, when it is blank, to
            // Settings; Return still accepts only local paths.
            if (IsConnectedAndPopulateViewBag())
            {
                var user = master.User;
                if (user != null && !string.IsNullOrWhiteSpace(user.Email))
                {
                    return Return(!string.IsNullOrWhiteSpace(returnUrl) ? returnUrl : Url.Action("Settings", "Home"));
                }
                ViewBag.HasSignedIn = user != null;
                ViewBag.ReturnUrl = returnUrl;
            }
            PopulateViewBagForFooter();

            return View();
        }

        /// <summary>
        /// This endpoint is used to perform a provide email process
        /// </summary>
        /// <param name="returnUrl">
        ///     The URL to return the user to upon successful change detail submission
        /// </param>
        /// <param name="email">
        ///     A string containing the requested user's email address
        /// </param>
        /// <returns>
        /// An <see cref="ActionResult"/> redirecting the user once the email is saved, or the provide email page with any errors
        /// </returns>
        [HttpPost]
        public ActionResult ProvideEmail(string returnUrl, string email)
        {
            // The form is processed only while connected; otherwise the plain view is returned
            // without the footer data.
            if (IsConnectedAndPopulateViewBag())
            {
                var user = master.User;
                PopulateViewBagForFooter();
                ViewBag.HasSignedIn = user != null;
                ViewBag.ReturnUrl = returnUrl;
                // With no user behind the request, the view is shown with HasSignedIn false and
                // nothing is saved.
                if (user == null)
                {
                    return View();
                }
                ViewBag.UserEmailInput = email;

                if (string.IsNullOrWhiteSpace(email))
                {
                    ModelState.AddModelError("", Language.EmailIsRequired);
                    return View();
                }
                email = email.Trim();
                if (!System.Text.RegularExpressions.Regex.IsMatch(email, "^[A-Z0-9._%+-]+@(?:[A-Z0-9-]+\\.)+[A-Z]{2,}$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                {
                    ModelState.AddModelError("", Language.EmailIsInvalid);
                    return View();
                }
                // Uniqueness is enforced only when the settings disallow shared addresses; the
                // current user is passed to IsEmailInUse along with the address.
                if (!this.AppContext.Settings.IsNonUniqueEmailAllowed && master.IsEmailInUse(email, user))
                {
                    ModelState.AddModelError("", Language.EmailMustBeUnique);
                    return View();
                }
                user.Email = email;
                master.SaveChanges();

                // Saved and redirected through Return, so a non-local returnUrl leads to Home.
                return Return(returnUrl);
            }
            return View();
        }

        /// <summary>
        /// The endpoint is used to display the reset password page
        /// </summary>
        /// <returns>
        /// An <see cref="ActionResult"/> for the reset password page
        /// </returns>
        [HttpGet]
        public ActionResult ResetPassword()
        {
            // IsValidUrl and IsAccountTimedOut are set only when connected; the timeout check runs
            // only when the token yields a user ID.
            if (IsConnectedAndPopulateViewBag())
            {
                int? userID;
                ViewBag.IsValidUrl = PasswordLoginFlowContext.IsPasswordResetTokenValid(Request["Token"], out userID);
                ViewBag.IsAccountTimedOut = (userID != null) && IsAccountTimedOut((int)userID);
            }
            PopulateViewBagForFooter();

            return View();
        }

        /// <summary>
        /// This endpoint is used to perform a password reset
        /// </summary>
        /// <param name="resetPasswordModel">
        ///     A structure containing password reset details for the user
        /// </param>
        /// <returns>
        /// An <see cref="ActionResult"/> signing the user in if all went well, or the reset password page with an error message if something went wrong
        /// </returns>
        [HttpPost]
        public ActionResult ResetPassword(ResetPasswordModel resetPasswordModel)
        {
            if (IsConnectedAndPopulateViewBag())
            {
                string token = resetPasswordModel.Token;
                string newPassword = resetPasswordModel.NewPassword;
                string confirmPassword = resetPasswordModel.ConfirmPassword;

                int? userID;
                // On an invalid token, IsValidUrl is set false below and the view is shown without
                // a model error.
                if (PasswordLoginFlowContext.IsPasswordResetTokenValid(token, out userID))
                {
                    var user = master.Users.SingleOrDefault(u => u.ID == userID.Value);
                    PopulateViewBagForFooter();
                    ViewBag.IsValidUrl = true;
                    // Lets the view offer the timeout-removal form when the account is currently
                    // blocked by the failed-attempt limit.
                    ViewBag.IsAccountTimedOut = (user != null) && IsAccountTimedOut(user.ID);

                    // Refused account kinds: an External licence that has never signed in, the
                    // built-in account, a Partner licence, an SSO user under enhanced SAML, a
                    // template account, and an LDAP account.
                    if (User == null || ((user.DorlavexLicence == "External") && user.LastLogin == null) || user.IsDorlavex || user.DorlavexLicence == "Partner" || (SystemSettingsRepository.Enhanced_Saml_Security && user.IsSSOAuthenticated) || user.IsTemplate || user.IsLDAPAuthenticated)
                    {
                        ModelState.AddModelError("", Language.YourPasswordCannotBeResetPleaseContactYourAdmin);
                        return View();
                    }

                    // The global ban on password changes is checked after the account-kind checks,
                    // so those refusals take priority.
                    if (SystemSettingsRepository.PasswordChangePrevention)
                    {
                        ModelState.AddModelError("", Language.PasswordChangesHaveBeenDisabledByYourAdminstrator);
                        return View();
                    }

                    if (user.IsLocked)
                    {
                        ModelState.AddModelError("", Language.AccountIsLockedContactYourAdministratorToUnlockTheAccount);
                        return View();
                    }

                    if (string.IsNullOrWhiteSpace(newPassword))
                    {
                        ModelState.AddModelError("", Language.NewPasswordIsRequired);
                        return View();
                    }

                    if (string.IsNullOrWhiteSpace(confirmPassword))
                    {
                        ModelState.AddModelError("", Language.ConfirmPasswordIsRequired);
                        return View();
                    }

                    if (newPassword != confirmPassword)
                    {
                        ModelState.AddModelError("", Language.YourNewAndConfirmPasswordsDoNotMatch);
                        return View();
                    }

                    // A new password that already authenticates equals the current one and is
                    // rejected.
                    if (user.Authenticate(AppContext, newPassword))
                    {
                        ModelState.AddModelError("", Language.ThisIsYourCurrentPassword);
                        return View();
                    }

                    if (!SystemSettingsRepository.IsPasswordValid(newPassword, user.Username))
                    {
                        ModelState.AddModelError("", Language.PasswordDoesNotConformToThePasswordPolicy);
                        return View();
                    }

                    // The token is removed and the change logged before the single SaveChanges;
                    // the notification email follows only after a successful save.
                    UserContext.SetPasswordNoAuth(user, newPassword);
                    PasswordLoginFlowContext.RemovePasswordResetToken(token);
                    master.AddPasswordChangeLog(user, user);
                    master.SaveChanges();

                    EmailNotification.EmailPasswordHasChanged(user.Email, string.IsNullOrWhiteSpace(user.Name) ? user.Username : user.Name, user.Language);

                    SetLanguageCookieAndThreadCultureAndUpdateUser(user);

                    var appUserState = new AppUserState(user.ID, user.Username);
                    // Goes straight to Authenticated, so unlike ExpiredPassword this path skips
                    // CompleteSignInForAuthenticatedRegularUser's login-attempt reset, expiry
                    // check and missing-email redirect.
                    return Authenticated(appUserState, false, Url.Action("SignIn"));
                }

                ViewBag.IsValidUrl = false;
            }

            return View();
        }

        /// <summary>
        /// The endpoint is used to remove a users account timeout
        /// </summary>
        /// <returns>
        /// An <see cref="ActionResult"/> redirecting to the sign in page, or the current page with any errors
        /// </returns>
        [HttpPost]
        public ActionResult RemoveTimeout(string token)
        {
            // Uses the same reset token type as ResetPassword, so a timeout link and a reset link
            // are validated the same way.
            if (IsConnectedAndPopulateViewBag())
            {
                int? userID;
                if (PasswordLoginFlowContext.IsPasswordResetTokenValid(token, out userID))
                {
                    ViewBag.IsValidUrl = true;
                    PopulateViewBagForFooter();

                    var user = master.Users.SingleOrDefault(u => u.ID == userID.Value);

                    // A locked account keeps its token and is told to contact an administrator;
                    // only unlocked accounts have their attempts reset.
                    if (user.IsLocked)
                    {
                        ModelState.AddModelError("", Language.AccountIsLockedContactYourAdministratorToUnlockTheAccount);
                        return View();
                    }

                    // The token is consumed and the failed-attempt count for the username cleared,
                    // which lifts the delay before the user is sent back to sign-in.
                    PasswordLoginFlowContext.RemovePasswordResetToken(token);
                    UserLoginAttemptContext.ResetLoginAttempts(Username.From(user.Username));

                    return RedirectToAction("SignIn");
                }
                ViewBag.IsValidUrl = false;
            }
            return View();
        }

        /// <summary>
        /// This endpoint is used by other controllers to redirect the user
        /// </summary>
        /// <param name="ReturnUrl">
        ///     A string containing a clean url to redirect the user to
        /// </param>
        /// <returns>
        /// An <see cref="RedirectResult"/> redirecting the user
        /// </returns>
        [NonAction]
        public ActionResult Return(string ReturnUrl)
        {
            // Accepts only paths MVC considers local that are longer than "/" and do not start
            // with "//" or "/\\". "/Home/Settings" is followed; "/", "//other.host" and null all
            // lead to Home, and for null IsLocalUrl is false before Length is read.
            if (Url.IsLocalUrl(ReturnUrl) && ReturnUrl.Length > 1 && ReturnUrl.StartsWith("/")
                && !ReturnUrl.StartsWith("//") && !ReturnUrl.StartsWith("/\\"))
            {
                return Redirect(ReturnUrl);
            }
            return RedirectToAction("Index", "Home");
        }

        /// <summary>
        /// The endpoint is used to display the end-user portal sign in page
        /// </summary>
        /// <param name="returnUrl">
        /// A string containing a clean url to return the user to upon successful sign in
        /// </param>
        /// <returns>
        /// An <see cref="ActionResult"/> for the end-user portal sign in page
        /// </returns>
        [HttpGet]
        [PerRouteSecurityHeaders]
        public ActionResult SignIn(string returnUrl, string language)
        {
            // Marks every response from this action with a header, including the redirects
            // returned below.
            Response.AddHeader("Dorlavex-SignIn", "true");

            // The cached organisation is cleared before the connection check so the check reads
            // current organisation state.
            if (IsCloudy.Is)
            {
                Dorlavex.Models.Master.Cloudy.ClearCachedOrganisation(CurrentSession.Subdomain);
            }

            if (!IsConnectedAndPopulateViewBag())
            {
                return EmptyResultOrSignInView();
            }

            // An authenticated request whose session record is still live goes straight to
            // returnUrl without showing the form.
            if (ShouldReturn())
            {
                return Return(returnUrl);
            }

            if (ShouldTerminateExistingSession())
            {
                // If the user is already signed in under a different account, end that session and carry on
                EndSession(Language.YouHaveBeenSignedOutYourSessionHasEndedOrYourAccountHasSignedInElsewhere);
            }

            // The username and password form is hidden when the identity provider enforces
            // enhanced SAML security.
            var signInViewModel = new SignInViewModel
            {
                IsLDAP = IsLDAP(),
                Placeholder = Placeholder(master["Domain"]),
                MarketImageURL = MarketImageURL(),
                MarketTargetURL = MarketTargetURL(),
                ShowRememberMe = ShowRememberMe(),
                ShowBasicLogin = !PerRequestSAMLRolesManager.GetOrCreate().IdentityProvider.EnhancedSamlSecurity
            };

            // If validation fails from an "ExternalSignIn" process, display those errors on the page.
            ModelState.AddModelError("SamlErrorMessage", TempData["SamlErrorMessage"] as string);

            // Footer data is filled after the model error is added; the view always receives a
            // fresh SignInViewModel.
            PopulateViewBagForFooter();

            return View(signInViewModel);
        }

        /// <summary>
        /// This endpoint is used to perform a sign in
        /// </summary>
        /// <param name="signInModel">
        /// A structure containing login details for the requesting user
        /// </param>
        /// <returns>
        /// An <see cref="ActionResult"/> to return if the attempted sign in is successful
        /// </returns>
        [HttpPost]
        public ActionResult SignIn(SignInModel signInModel)
        {
            // The header is added before the connection check, so it is present even on error or
            // redirect responses.
            Response.AddHeader("Dorlavex-SignIn", "true");

            if (!IsConnectedAndPopulateViewBag())
            {
                return EmptyResultOrSignInView();
            }

            // An authenticated request is sent on without the session-record check that the GET
            // runs.
            if (Request.IsAuthenticated)
            {
                return Return(signInModel.ReturnUrl);
            }

            var (usernameString, password, returnUrl, language, timezone, remember, principal) = signInModel;

            // RemainingLoginAttempts starts at 0 and is replaced once the username is known; the
            // basic form stays visible so errors can be shown on it.
            var signInViewModel = new SignInViewModel
            {
                IsLDAP = IsLDAP(),
                Placeholder = Placeholder(master["Domain"]),
                MarketImageURL = MarketImageURL(),
                MarketTargetURL = MarketTargetURL(),
                ShowRememberMe = ShowRememberMe(),
                RemainingLoginAttempts = 0,
                ShowBasicLogin = true,
            };

            PopulateViewBagForFooter();

            // Verify request
            if (IsCloudy.Is)
            {
                // In cloud mode a supplied principal must validate against a signer keyed by the
                // organisation ID. Validation errors throw a BadRequestException instead of
                // showing a page message.
                var errors = principal?.GetValidationErrors(new GoodEnoughForNowPrincipalSigner(OrganisationProvider.Organisation.ID.Value))?.ToList();
                if (errors != null && errors.Any())
                {
                    throw new BadRequestException("Principal is not valid: " + string.Join(", ", errors));
                }

                // Reject direct sign in to non-admins "Dorlavex" user
                if (SystemSettingsRepository.RestrictDorlavexUserAccess && usernameString.IsDorlavexUsername() && principal?.Principal is null)
                {
                    // The generic incorrect-credentials message is shown, so the page does not
                    // reveal that direct access to this account is disabled; the warning is logged
                    // instead.
                    Logger.Warn("Directly logging into user {username} has been disabled. Access via Console only.", usernameString);
                    ModelState.AddModelError("", IncorrectUsernamePasswordMessage());
                    return View(signInViewModel);
                }
            }
            // Only the privileged path and the sessions it starts receive the principal.
            Dorlavex.Master.Security.Principal? principalValue = principal?.Principal;
            Username username;
            try
            {
                // Username is a validated value object; an invalid name shows its validation
                // message together with the generic incorrect-credentials message.
                username = Username.From(usernameString);
            }
            catch (Vogen.ValueObjectValidationException ex)
            {
                ModelState.AddModelError("", ex.Message);
                ModelState.AddModelError("", IncorrectUsernamePasswordMessage());
                return View(signInViewModel);
            }

            // The built-in account shows 0 remaining attempts; every other name shows the
            // configured limit until a failure updates it.
            signInViewModel.RemainingLoginAttempts = DefaultRemainingLoginAttempts(username.RemoveDomain());

            // Authenticate session
            if (string.IsNullOrEmpty(password))
            {
                // An empty password is refused before any lookup, so nothing is counted toward
                // throttling.
                ModelState.AddModelError("", IncorrectUsernamePasswordMessage());
                return View(signInViewModel);
            }

            // A null remember flag counts as false; this value is what decides whether the cookie
            // is persistent.
            var signingIntoTheAdminConsole = remember == true;
            var isSigningIntoTheDorlavexUser = username.RemoveDomain() == Username.Dorlavex;

            // The built-in "dorlavex" account always takes the privileged path, and this
            // installation must contain that account.
            if (isSigningIntoTheDorlavexUser)
            {
                // The built-in account is matched case-insensitively and must exist; a missing row
                // throws and is not caught in this action.
                var userToSignIn = master.Users.SingleOrDefault(u => u.Username.ToLower() == "dorlavex");

                if (userToSignIn == null)
                {
                    throw new Exception("No dorlavex user in database.");
                }

                return PerformPrivilegedUserSignIn(userToSignIn, password, signingIntoTheAdminConsole, returnUrl, language, timezone, signInViewModel, principalValue);
            }

            // The lower-cased stored username is compared to username.Value. When nothing matches
            // and the name has a domain part, the lookup is retried with the domain removed, and
            // that stripped name is then used for throttling.
            var user = master.Users.SingleOrDefault(u => u.Username.ToLower() == username.Value);
            if (user == null && username.RemoveDomain() != username)
            {
                username = username.RemoveDomain();
                user = master.Users.SingleOrDefault(u => u.Username.ToLower() == username.Value);
            }

            // Throttling runs before the existence check, so attempts on unknown usernames are
            // delayed just like those on real accounts.
            if (CanDelayLoginAttempts())
            {
                if (UserLoginAttemptContext.TryLoginAttempt(username) is LoginAttempt.Denied deniedAttempt)
                {
                    SetDelayReponseOnSignInModel(signInViewModel, deniedAttempt.NextAllowedAttemptTime, deniedAttempt.RemainingLoginAttempts);
                    return View(signInViewModel);
                }
            }

            // A missing user is logged, counted as a failed attempt when throttling is on, and
            // given the same generic message as a wrong password.
            if (user == null)
            {
                GetLoginLogger().LogFailedLoginDueToMissingUser(username.Value);

                if (CanDelayLoginAttempts())
                {
                    var (nextAllowedAttemptTime, remainingLoginAttempts) = LoginAttemptFailed(username);
                    SetDelayReponseOnSignInModel(signInViewModel, nextAllowedAttemptTime, remainingLoginAttempts);
                }

                ModelState.AddModelError("", IncorrectUsernamePasswordMessage());

                return View(signInViewModel);
            }

            var samlForced = PerRequestSAMLRolesManager.GetOrCreate().IdentityProvider.EnhancedSamlSecurity;
            // True when the stored password is blank. SSO users are refused on this form when SAML
            // is forced or they have no stored password.
            var hasPassword = string.IsNullOrWhiteSpace(user.Password);

            if (user.IsSSOAuthenticated && (samlForced || hasPassword))
            {
                ModelState.AddModelError("", IncorrectUsernamePasswordMessage());
                return View(signInViewModel);
            }

            // Partner licences take the privileged path, which skips the template, lock, profile,
            // licence-key and password-expiry checks of the regular path.
            if (user.DorlavexLicence == "Partner")
            {
                return PerformPrivilegedUserSignIn(user, password, signingIntoTheAdminConsole, returnUrl, language, timezone, signInViewModel, principalValue);
            }

            return PerformRegularUserSignIn(user, password, signingIntoTheAdminConsole, returnUrl, language, timezone, signInViewModel);
        }

        /// <summary>
        /// The endpoint performs a sign out action for the requesting user
        /// </summary>
        /// <returns>
        /// An <see cref="ActionResult"/> containing the appropriate redirection
        /// </returns>
        [HttpGet]
        public ActionResult SignOut(string returnUrl)
        {
            // The Dorlavex session record is ended only for an authenticated request whose session
            // ID is a Guid. A failure there is logged and does not stop the sign-out.
            if (Request.IsAuthenticated)
            {
                if (Session?.SessionID != null &&
                    Guid.TryParse(Session.SessionID, out var sessionId))
                {
                    try
                    {
                        SessionContext.End(sessionId);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Encountered an exception when attempting to end session {sessionID}.", sessionId);
                    }
                }
            }

            // Runs whether or not the request was authenticated, so every sign-out clears the
            // cache, removes the cookies, abandons the ASP.NET session and issues a new session
            // ID.
            EndSession();

            return RedirectToAction("SignIn", new { returnUrl = returnUrl });
        }

        /// <summary>
        /// The endpoint is used to display the Snake page
        /// </summary>
        /// <returns>
        /// An <see cref="ActionResult"/> for the Snake page
        /// </returns>
        [HttpGet]
        public ActionResult Snake()
        {
            // Renders the view with no model and no connection check.
            return View();
        }

        /// <summary>
        /// Fills the timezone only when none is stored; an existing value is never overwritten. The
        /// caller saves the change.
        /// </summary>
        static void SetTimezone(Dorlavex.Models.Master.User user, string timezone)
        {
            if (string.IsNullOrWhiteSpace(user.Timezone))
            {
                user.Timezone = timezone;
            }
        }

        /// <summary>
        /// The steps run in order: cookie, user lookup, session ID, ending the user's other
        /// sessions unless a super user, starting the session record, metrics, last-login time,
        /// feature cookie, redirect.
        /// </summary>
        ActionResult Authenticated(AppUserState appUserState, bool remember, string returnUrl, Dorlavex.Master.Security.Principal? principal = default)
        {
            IdentitySignin(appUserState, remember);

            // Looked up without an authorisation check because the request has no signed-in
            // principal until this response sets the cookie.
            var user = UserContext.WithoutAuth_GetByUserName(appUserState.Username);
            // Session.SessionID must parse as a Guid, because it becomes the Dorlavex session ID.
            var currentSessionId = Guid.Parse(newSessionID ?? Session.SessionID);

            // Non-super users keep one session: every other session of theirs is ended before this
            // one is started.
            if (!UserContext.IsDorlavexSuperUser(user))
            {
                SessionContext.EndAllForUserExceptSpecified(user.ID, currentSessionId);
            }

            // The principal, when given by the privileged path, is stored with the new session
            // record.
            var session = SessionContext.StartDorlavexSession(currentSessionId, user.ID, principal);

            CaptureBrowserMetrics(session);

            AppContext.Master.Users.SetLastLogin(user.ID, DateTime.UtcNow);

            // The flag is resolved per user with false as default; when on, a browser-session
            // cookie with the value "True" is added.
            if (AppContext.Master.BaseSettings.FindFeatureFlagSettingForUser("Feature_DisableGlobalSessionLock", user.ID, false))
            {
                var cookie = new HttpCookie("Feature_DisableGlobalSessionLock", bool.TrueString);
                Response.Cookies.Add(cookie);
            }

            return Return(returnUrl);
        }

        JsonResult BadRequestResponse(string message)
        {
            return RequestResponse(400, new Dictionary<string, string> { { "message", message } });
        }

        JsonResult RequestResponse(int statusCode, IDictionary<string, string> values, bool skipIISErrors = true)
        {
            // TrySkipIisCustomErrors stops IIS from replacing the JSON body with its own error
            // page for error status codes.
            Response.StatusCode = statusCode;
            Response.TrySkipIisCustomErrors = skipIISErrors;
            return Json(values);
        }

        /// <summary>
        /// Request data is read here on the request thread, because the lambda runs through
        /// RunActionInTask and only receives the app context passed to it.
        /// </summary>
        void CaptureBrowserMetrics(Dorlavex.Master.Models.Session session)
        {
            var sessionID = session.ID;
            var userAgent = Request.UserAgent;
            var url = Request.Url?.ToString();
            var browser = Request.Browser.Browser + " " + Request.Browser.Version;

            AppContext.RunActionInTask(appContext =>
            {
                try
                {
                    // The session is reloaded by ID through the task's own context rather than
                    // reusing the entity from the request.
                    var generator = new BrowserMetricsGenerator(appContext.Master.Users, appContext.Master.Sessions.GetByID(sessionID), userAgent);
                    var metric = generator.Generate();

                    HealthCheckMetricSender.SendHealthCheckMetric(
                        appContext.Master.SystemSettingsRepository,
                        appContext.Master.LicenceSettings,
                        metric);
                }
                catch (Exception ex)
                {
                   // Metric failures are logged under "METRIC" with the captured URL and browser
                   // and never reach the user.
                   appContext.Master.LogErrorLogger.LogException(ex, "METRIC", url, browser);
                }
            });

            // Login logging runs on the request thread after the background task has been queued.
            DorlavexLogger.LogLogins(this.AppContext, sessionID, Request);
        }

        ActionResult CompleteSignInForAuthenticatedRegularUser(Dorlavex.Models.Master.User userToSignIn, bool remember, string returnUrl, string language, string timezone)
        {
            // Success is logged and the failed-attempt count cleared before the expiry check, so
            // even a user sent to change an expired password starts with a clean count.
            GetLoginLogger().LogSuccessfulLogin(userToSignIn);

            UserLoginAttemptContext.ResetLoginAttempts(Username.From(userToSignIn.Username));

            int passwordAutomaticExpiryDays;
            // A missing or non-numeric PasswordAutomaticExpiry leaves 0, which turns off age-based
            // expiry; a null LastPasswordChange still forces a change.
            int.TryParse(master["PasswordAutomaticExpiry"], out passwordAutomaticExpiryDays);

            if (!userToSignIn.IsLDAPAuthenticated)
            {
                // With a 90-day setting and a last change 100 days ago, the password counts as
                // expired and the user is sent to ExpiredPassword without being signed in. LDAP
                // users are never checked.
                if (userToSignIn.LastPasswordChange == null ||
                    (userToSignIn.LastPasswordChange != null && passwordAutomaticExpiryDays != 0 && userToSignIn.LastPasswordChange.Value.AddDays(passwordAutomaticExpiryDays) < DateTime.UtcNow))
                {
                    // The expiry token lasts one hour and is saved before the redirect that
                    // carries it.
                    string tokenID = PasswordLoginFlowContext.CreateOrUpdatePasswordExpiryToken(userToSignIn.ID, TimeSpan.FromHours(1));
                    master.SaveChanges();

                    return Return(Url.Action("ExpiredPassword", new
                    {
                        username = userToSignIn.Username.Trim(),
                        token = tokenID,
                    }));
                }
            }

            // Language and timezone are applied and saved before the profile is read, so the
            // session starts with the updated user.
            SetLanguageCookieAndThreadCultureAndUpdateUser(userToSignIn, language);
            SetTimezone(userToSignIn, timezone);
            master.SaveChanges();

            var licenceFS = LicenceSettings.Licence_Financial_Statements;
            var licenceBF = LicenceSettings.Licence_Budgeting_And_Forecasting;
            // Both licence flags are passed so the profile can reflect which modules are licensed.
            var profile = userToSignIn.GetProfileOrDefault(licenceFS, licenceBF);

            // Change default to CRM if only CRM is active as this is single page
            if (string.IsNullOrWhiteSpace(returnUrl) || returnUrl == "/")
            {
                // With an empty or "/" return URL, a profile whose only true setting is
                // DorlavexCRM lands on the CRM Activities page instead of Home.
                if (profile.DorlavexCRM)
                {
                    // The Activities page is used only if no profile setting other than
                    // DorlavexCRM is true.
                    if (!profile.Settings.Any(s => s.Value && s.Key != "DorlavexCRM"))
                    {
                        returnUrl = Url.Action("Activities", "Home", new { mode = "CRM" });
                    }
                }
            }

            // Redirect to provide email
            if (string.IsNullOrWhiteSpace(userToSignIn.Email))
            {
                // A user with no email is routed through ProvideEmail first, with the intended
                // target carried as its returnUrl.
                returnUrl = Url.Action("ProvideEmail", "Security", new { returnUrl = returnUrl });
            }

            return Authenticated(new AppUserState(userToSignIn.ID, userToSignIn.Username), remember, returnUrl);
        }

        /// <summary>
        /// Creates a new ASP.NET session ID and saves it to the response; the redirect and added
        /// flags are ignored and the ID is kept for Authenticated.
        /// </summary>
        private void CreateNewSessionID()
        {
            var oldSessionIdManager = new SessionIDManager();
            oldSessionIdManager.Initialize();

            var newSessionId = oldSessionIdManager.CreateSessionID(System.Web.HttpContext.Current);
            oldSessionIdManager.SaveSessionID(System.Web.HttpContext.Current, newSessionId, out var isRedirected, out var isAdded);

            newSessionID = newSessionId;
        }

        /// <summary>
        /// When the connection check has already redirected, nothing more is written; otherwise the
        /// sign-in view is rendered with an empty model and ResetSMTP forced false.
        /// </summary>
        ActionResult EmptyResultOrSignInView()
        {
            if (Response.IsRequestBeingRedirected)
            {
                return new EmptyResult();
            }
            else
            {
                ViewBag.ResetSMTP = false;
                return View(new SignInViewModel());
            }
        }

        void EndSession(string customMessage = "")
        {
            //we don't call FormsAuthentication.SignOut as handled by OWIN
            AppContext.Cache.Clear();
            // Both OWIN cookies are removed before the session is abandoned, and only then is a
            // new session ID issued; a message is added only when one is given.
            IdentitySignout();

            Session.Abandon();

            CreateNewSessionID();

            if (!string.IsNullOrWhiteSpace(customMessage))
            {
                this.ModelState.AddModelError("", customMessage);
            }
        }

        /// <summary>
        /// True only when throttling is enabled and the next attempt for the user's name would be
        /// denied.
        /// </summary>
        bool IsAccountTimedOut(int userID)
        {
            var user = master.Users.SingleOrDefault(u => u.ID == userID);

            if (CanDelayLoginAttempts())
            {
                if (UserLoginAttemptContext.TryLoginAttempt(Username.From(user.Username)) is LoginAttempt.Denied)
                {
                    return true;
                }
            }

            return false;
        }

        string ForgottenEmail()
        {
            // The admin email is offered only when LDAP is not configured, master.IsSMTPAvailable
            // is false and an address is set; otherwise it is an empty string.
            if (IsLDAP() || ResetSMTP() || string.IsNullOrWhiteSpace(master["AdminEmailAddress"]))
            {
                return "";
            }
            else
            {
                return master["AdminEmailAddress"];
            }
        }

        (bool allowAccess, HttpStatusCode statusCode, string? message) GetUserRebatesAccessStatus(Dorlavex.Master.Models.User user)
        {
            // Starts as allowed with Accepted and no message; each denial switches to BadRequest
            // with the unauthorised key and returns at once.
            var allowAccess = true;
            var statusCode = HttpStatusCode.Accepted;
            string? message = null;

            // A user without the Rebates licence flag or without a profile is denied before any
            // profile setting is resolved.
            var profileId = user.ProfileID;
            if (!user.RebatesLicence || profileId == null)
            {
                allowAccess = false;
                statusCode = HttpStatusCode.BadRequest;
                message = UNAUTHORISED_MESSAGE_KEY;

                return (allowAccess, statusCode, message);
            }

            // Rebates access needs the licence flag, a profile, and a true DorlavexRebates profile
            // setting. Otherwise a bad request result with the unauthorised key is returned.
            var profileSetting = Container.Resolve<IProfileSettingContext>().GetAllForProfile(profileId.Value)
                .FirstOrDefault(s => s.Name == "DorlavexRebates");

            if (profileSetting is null || !profileSetting.Value)
            {
                allowAccess = false;
                statusCode = HttpStatusCode.BadRequest;
                message = UNAUTHORISED_MESSAGE_KEY;

                return (allowAccess, statusCode, message);
            }

            return (allowAccess, statusCode, message);
        }
        bool CanDelayLoginAttempts()
        {
            // The check is a string comparison: "5" enables throttling, while "" and "0" disable
            // it.
            return !string.IsNullOrEmpty(master["AllowedFailedLoginAttempts"]) && master["AllowedFailedLoginAttempts"] != "0";
        }

        void IdentitySignin(AppUserState appUserState, bool isPersistent = false)
        {
            // The cookie expires 720 minutes after sign-in, and AllowRefresh lets the middleware
            // renew it. IsPersistent decides whether it outlives the browser session.
            AuthenticationManager.SignIn(
                new AuthenticationProperties
                {
                    AllowRefresh = true,
                    IsPersistent = isPersistent,
                    ExpiresUtc = DateTime.UtcNow.AddMinutes(SESSION_DURATION_MINUTES)
                },
                appUserState.ToCookieIdentity()
            );
        }

        void IdentitySignout()
        {
            // The external cookie is cleared together with the application cookie, so a leftover
            // SAML identity cannot be read by a later callback.
            AuthenticationManager.SignOut(DefaultAuthenticationTypes.ApplicationCookie, DefaultAuthenticationTypes.ExternalCookie);
        }

        RebatesConnectionStatus IsConnectedForRebates()
        {
            return IsConnectedForRebates(out _);
        }

        /// <summary>
        /// Checks run in order: cloud connectivity, organisation lookup (any exception there counts
        /// as no organisation), locked, disabled, expired trial, then the master and Rebates
        /// connections and the Rebates licence.
        /// </summary>
        RebatesConnectionStatus IsConnectedForRebates(out string message)
        {
            // The success text stays unless IsOrganisationRebatesConnected replaces it through its
            // out parameter.
            message = Language.ConnectionSuccessful;

            if (this.AppContext.IsOnCloud)
            {
                if (!Dorlavex.Models.Master.Cloudy.IsConnected())
                {
                    return RebatesConnectionStatus.Unavailable;
                }

                Dorlavex.Cloud.Models.Organisation organisation = null;
                try
                {
                    organisation = Dorlavex.Models.Master.Cloudy.GetOrganisation(CurrentSession.Subdomain);
                }
                catch { }

                if (organisation == null)
                {
                    return RebatesConnectionStatus.NoOrganisation;
                }

                if (organisation.IsLocked)
                {
                    return RebatesConnectionStatus.Locked;
                }

                if (organisation.IsDisabled)
                {
                    return RebatesConnectionStatus.OrganisationDisabled;
                }

                if (organisation.TrialEnd != null)
                {
                    if (organisation.TrialEnd.Value < DateTime.UtcNow)
                    {
                        return RebatesConnectionStatus.TrialExpired;
                    }
                }
            }

            if (!Dorlavex.Models.Master.DorlavexMaster.IsConnected() ||
                !this.AppContext.IsOrganisationRebatesConnected(out message))
            {
                return RebatesConnectionStatus.Unavailable;
            }

            if (!LicenceSettings.IsRebatesEnabled)
            {
                return RebatesConnectionStatus.RebatesDisabled;
            }

            return RebatesConnectionStatus.Success;
        }

        bool IsLDAP()
        {
            return SystemSettingsRepository.IsLDAPConfigured;
        }

        string MarketImageURL()
        {
            return master["MarketingPanelImageURL"];
        }

        string MarketTargetURL()
        {
            return master["MarketingPanelTargetURL"];
        }

        /// <summary>
        /// On a correct password the attempt count is cleared and the login logged with the
        /// principal. When the licence key is invalid, the user is sent to the Configuration
        /// administration page instead of returnUrl so it can be fixed.
        /// </summary>
        ActionResult PerformPrivilegedUserSignIn(Dorlavex.Models.Master.User userToSignIn, string password, bool remember, string returnUrl, string language, string timezone, SignInViewModel model, Dorlavex.Master.Security.Principal? principal)          
        {
            var username = Username.From(userToSignIn.Username);
            if (userToSignIn.Authenticate(AppContext, password))
            {
                UserLoginAttemptContext.ResetLoginAttempts(username);
                GetLoginLogger().LogSuccessfulLogin(userToSignIn, principal);

                if (!LicenceSettings.IsLicenceKeyValid())
                {
                    returnUrl = Url.Action("Configuration", "Home", new { mode = "Administration" });
                }

                SetLanguageCookieAndThreadCultureAndUpdateUser(userToSignIn, language);
                SetTimezone(userToSignIn, timezone);
                master.SaveChanges();

                return Authenticated(new AppUserState(userToSignIn.ID, username.Value), remember, returnUrl, principal);
            }

            // A failure is logged twice: as a privileged warning that names the principal, and
            // through the login logger.
            SecurityLogger.PRIVILEGED_SIGN_IN.Warning($"Failed sign in attempt for privileged user '{username.Value}' via '{principal}'.");
            GetLoginLogger().LogFailedLoginDueToIncorrectPassword(userToSignIn, principal);

            // Failures of the built-in account are never counted toward throttling; other
            // privileged users, such as Partner licences, are.
            if (username != Username.Dorlavex && CanDelayLoginAttempts())
            {
                var (nextAllowedAttemptTime, remainingLoginAttempts) = LoginAttemptFailed(username);
                SetDelayReponseOnSignInModel(model, nextAllowedAttemptTime, remainingLoginAttempts);
            }

            ModelState.AddModelError("", IncorrectUsernamePasswordMessage());
            return View(model);
        }

        ActionResult PerformRegularUserSignIn(Dorlavex.Models.Master.User userToSignIn, string password, bool remember, string returnUrl, string language, string timezone, SignInViewModel model)
        {
            // An invalid licence stops the regular path before the password is even checked.
            if (!LicenceSettings.IsLicenceKeyValid())
            {
                return ExceptionResult(new Exception(Language.LicenceKeyIsInvalid));
            }

            try
            {
                // Template, lock and profile are checked only after the password is correct, so a
                // wrong password always gives the generic message.
                if (userToSignIn.Authenticate(AppContext, password))
                {
                    if (userToSignIn.IsTemplate)
                    {
                        ModelState.AddModelError("", Dorlavex.MultiLingual.LanguageResources.Language.YouAreTryingToSignInWithATemplateUserAccount);
                        return View(model);
                    }

                    if (userToSignIn.IsLocked)
                    {
                        ModelState.AddModelError("", Language.AccountIsLockedContactYourAdministratorToUnlockTheAccount);
                        return View(model);
                    }

                    if (userToSignIn.Profile == null)
                    {
                        ModelState.AddModelError("", Language.YourAccountDoesNotHaveAProfile);
                        return View(model);
                    }

                    return CompleteSignInForAuthenticatedRegularUser(userToSignIn, remember, returnUrl, language, timezone);
                }

                GetLoginLogger().LogFailedLoginDueToIncorrectPassword(userToSignIn);

                if (CanDelayLoginAttempts())
                {
                    var (nextAllowedAttemptTime, remainingLoginAttempts) = LoginAttemptFailed(Username.From(userToSignIn.Username));
                    SetDelayReponseOnSignInModel(model, nextAllowedAttemptTime, remainingLoginAttempts);

                    // When this failure uses up the last allowed attempt, the user is emailed
                    // about the timeout.
                    if (remainingLoginAttempts == 0)
                    {
                        // The 24 hours stated in the email is a literal here, not read from the
                        // throttling settings.
                        var hours = 24;
                        SendAccountTimeoutEmail.Send(new SendAccountTimeoutEmailConfig
                        {
                            Username = userToSignIn.Username,
                            DisplayName = userToSignIn.DisplayName,
                            Language = userToSignIn.Language,
                            EmailAddress = userToSignIn.Email,
                            TimeoutHours = hours
                        });
                    }
                }

                ModelState.AddModelError("", IncorrectUsernamePasswordMessage());
            }
            catch (NotConfiguredException ex)
            {
                // The exception message is used as a language resource key, with GetValueOrDefault
                // supplying the lookup.
                ModelState.AddModelError("", Language.GetValueOrDefault(ex.Message));
            }

            return View(model);
        }

        string Placeholder(string domain)
        {
            // The domain appears as the username placeholder only when LDAP is configured and a
            // domain is set.
            if (!SystemSettingsRepository.IsLDAPConfigured || string.IsNullOrEmpty(domain))
            {
                return Language.Username;
            }
            else
            {
                return domain;
            }
        }

        void PopulateViewBagForFooter()
        {
            var brand = _brandProvider.GetBrand();

            // Builds "© company year" from the brand and the current UTC year. These brand lines
            // are outside the try, so a brand failure propagates to the caller.
            ViewBag.CopyrightText = string.Format("© {0} {1}", brand.Company.Name, DateTime.UtcNow.Year);
            ViewBag.CopyrightUrl = CompanyWebsite();

            // Fields the connection check already set are kept; any failure in this block is
            // swallowed and the remaining values stay unset.
            try
            {
                if (ViewBag.Company == null)
                {
                    ViewBag.Company = GetCompanyName();
                }
                if (ViewBag.ForgottenEmail == null)
                {
                    ViewBag.ForgottenEmail = ForgottenEmail();
                }
                ViewBag.ResetLDAP = ResetLDAP();
                ViewBag.ResetSMTP = ResetSMTP();
            }
            catch { }
        }

        string CompanyWebsite()
        {
            return _brandProvider.GetBrand().Company.WebSite;
        }

        string ResetLDAP()
        {
            // The LDAP reset link is offered only when LDAP is configured and LDAPResetPasswordURL
            // is not blank.
            if (!SystemSettingsRepository.IsLDAPConfigured || string.IsNullOrWhiteSpace(master["LDAPResetPasswordURL"]))
            {
                return "";
            }
            else
            {
                return master["LDAPResetPasswordURL"];
            }
        }

        bool ResetSMTP()
        {
            return master.IsSMTPAvailable;
        }

        void SetLanguageCookieAndThreadCultureAndUpdateUser(Dorlavex.Models.Master.User user = null, string urlLocaleCode = null)
        {
            // Precedence runs from lowest to highest: DefaultLanguage, then the URL locale, then
            // the user's stored language. Default "en", URL "fr" and user "de" give "de"; with a
            // blank user language the result is "fr".
            string languageCode = null;

            string defaultLanguage = master["DefaultLanguage"];
            if (!string.IsNullOrWhiteSpace(defaultLanguage))
            {
                languageCode = defaultLanguage;
            }

            if (!string.IsNullOrWhiteSpace(urlLocaleCode))
            {
                languageCode = urlLocaleCode;
            }

            if (user != null && !string.IsNullOrWhiteSpace(user.Language))
            {
                languageCode = user.Language;
            }

            SetLanguageCookieAndThreadCulture(languageCode);

            var currentCulture = LanguageHelper.GetCurrentCulture();

            // Only a user with no stored language gets the resolved culture written back, and it
            // is saved right away.
            if (user != null && string.IsNullOrWhiteSpace(user.Language) && user.Language != currentCulture)
            {
                user.Language = currentCulture;
                master.SaveChanges();
            }
        }

        /// <summary>
        /// Check if user already has logged in and still has a valid session
        /// </summary>
        /// <param name="claimedUsername">Claimed account that we are going to login with. Check if same as existing one.</param>
        /// <returns></returns>
        bool ShouldReturn(string claimedUsername = null)
        {
            // True when authenticated with a live session and either no name was claimed or the
            // cookie's name equals the claimed one.
            if (Request.IsAuthenticated && !ShouldTerminateExistingSession(claimedUsername))
            {
                if (claimedUsername != null)
                {
                    if (User.Identity.GetUserName() == claimedUsername)
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Session is no longer valid if session db record is deleted or session has already ended or the claimed username is different from session username
        /// </summary>
        /// <param name="claimedUsername">Claimed account that we are going to login with. Check if same as existing one.</param>
        /// <returns></returns>
        bool ShouldTerminateExistingSession(string claimedUsername = null)
        {
            // Guid.Parse throws if the ASP.NET session ID is not in Guid format.
            var sessionID = Guid.Parse(Session.SessionID);
            var existingSession = SessionContext.FindByID(sessionID);

            // An authenticated request is terminated when its session record is missing or ended,
            // or when it belongs to a different user from the one claimed.
            if (Request.IsAuthenticated)
            {
                if (existingSession == null || existingSession.End != null)
                {
                    return true;
                }

                if (claimedUsername != null && User.Identity.GetUserName() != claimedUsername)
                {
                    return true;
                }
            }
            else
            {
                // An anonymous request whose session ID still has a record is terminated so that
                // the stale record is ended.
                if (existingSession != null)
                {
                    return true;
                }
            }

            return false;
        }

        bool ShowRememberMe()
        {
            // The checkbox shows when the setting is blank or "false" in any case; "true" or any
            // other value hides it.
            return string.IsNullOrWhiteSpace(master["DisableRememberMe"]) || master["DisableRememberMe"].ToLower() == "false";
        }

        LoginLogger GetLoginLogger()
        {
            // Tags events with the sign-in page source; the password-expiry and reset flows log
            // through this too.
            return LoginLogger.ForRequest(HttpContext, SecurityLogger, Logger, LoginSource.SignInPage, HttpContext.Request.Path);
        }

        int DefaultRemainingLoginAttempts(Username username)
        {
            // The built-in account is never throttled, so it shows 0; every other name shows the
            // configured limit.
            if (username == Username.Dorlavex)
            {
                return 0;
            }
            else
            {
                return this.SystemSettingsRepository.AllowedFailedLoginAttempts;
            }
        }

        private string GetCompanyName()
        {
            // LicenceName is used when CompanyName is null or empty.
            if (string.IsNullOrEmpty(master["CompanyName"]))
            {
                return master["LicenceName"];
            }
            else
            {
                return master["CompanyName"];
            }
        }

        private (DateTimeOffset nextAllowedAttemptTime, int remainingLoginAttempts) LoginAttemptFailed(Username username)
        {
            return UserLoginAttemptContext.FailLoginAttempt(username);
        }

        private void SetDelayReponseOnSignInModel(SignInViewModel pageModel, DateTimeOffset nextAllowedAttemptTime, int remainingLoginAttempts)
        {
            // The next allowed time goes to the view as Unix seconds, together with the remaining
            // attempt count.
            pageModel.NextAllowedAttemptUnixTime = nextAllowedAttemptTime.ToUnixTimeSeconds();
            pageModel.RemainingLoginAttempts = remainingLoginAttempts;
        }

        private bool IsSSOProvisionedUser(Dorlavex.Master.Models.User user)
        {
            // True when there is no stored password and the account is not LDAP-authenticated.
            return string.IsNullOrEmpty(user.Password) && !user.IsLDAPAuthenticated;
        }

        private string IncorrectUsernamePasswordMessage()
        {
            var standardMessage = Language.TheUsernameOrPasswordProvidedIsIncorrect;

            // With SAML enabled, the message adds a hint to use the identity provider, named by
            // its display name or a fallback text.
            if (AppContext.Master.SystemSettingsRepository.SAML_Enabled)
            {
                standardMessage += " " + string.Format(
                    Language.TrySigningInWith_OrContactYourAdmin,
                    AppContext.Master.SystemSettingsRepository.SAML_IDP_Display_Name ?? Language.IdPNameUnavailable);
            }

            return standardMessage;
        }
    }
}
