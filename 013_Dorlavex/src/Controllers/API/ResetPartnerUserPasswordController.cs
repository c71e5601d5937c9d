/*
 * Lets a superuser reset a partner user's password through the PartnerUser ResetPassword handler,
 * and returns the password that handler produces in the response body.
 */
using System.Web.Http;
using Dorlavex.Identity;
using Dorlavex.Master.Values;

namespace Dorlavex.Controllers.API
{
    using PartnerUserController = PartnerUser;

    [RoutePrefix("api/users/partner/{userID}")]
    public class ResetPartnerUserPasswordController : BaseApiController
    {
        [Route("resetPassword")]
        public ResetPasswordResponse ResetPassword(GlobalIdentifier userID)
        {
            // Authorisation comes first, so non-superusers never reach the user lookup or the
            // reset.
            AppContext.Master.AuthoriseSuperuser();

            var password = new PartnerUserController.ResetPassword(AppContext.Master.Users)
                .Handle(new PartnerUserController.ResetPasswordQuery
                {
                    UserID = LookupUserId(userID)
                });

            return new ResetPasswordResponse {Password = password};
        }

        public class ResetPasswordResponse
        {
            public string Password { get; set; }
        }
    }
}
