/*
 * Resets a partner user's password: it checks the user's licence type, generates a new password,
 * stores it, and returns it in plain text to the caller.
 */
using Dorlavex.Identity;
using Dorlavex.Master.Contexts;
using Shared.CQS;
using Shared.PasswordGenerator;

namespace Dorlavex.Controllers.API.PartnerUser
{
  internal class ResetPasswordQuery : IQuery<string>
  {
    internal UserId UserID { get; set; }
  }

  internal class ResetPassword : IQueryHandler<ResetPasswordQuery, string>
  {
    internal ResetPassword(UserContext appContext)
    {
      UserContext = appContext;
    }

    internal UserContext UserContext { get; }

    public string Handle(ResetPasswordQuery query)
    {
      // The licence check runs before any password is generated or saved.
      UserContext.ValidateUserHasExpectedLicenceType(query.UserID, "Partner");
      var password = PasswordGenerator.Build().Generate();
      UserContext.SetPassword(query.UserID, password);

      return password;
    }
  }
}
