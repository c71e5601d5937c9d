/*
 * Returns a given user's databases for the rebates API. The incoming global identifier is resolved
 * once to an internal user ID, and that ID is used for the authorisation check, the warning log
 * and the database query.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Http;
using NLog;
using Dorlavex.Identity;
using Dorlavex.Loggers;
using Dorlavex.Master.Authorisers;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;

namespace Dorlavex.Controllers.API.Rebates
{
  [RoutePrefix("rebates/api/users")]
  public class RebatesUsersController : BaseApiController
  {
    private static ILogger Logger { get; } = LogManager.GetCurrentClassLogger();

    public RebatesUsersController(IDatabaseRepository databaseRepository, IUserAuthoriser userAuthoriser,
      IFeatureFlagRepository featureFlagRepository)
    {
      DatabaseRepository = databaseRepository;
      UserAuthoriser = userAuthoriser;
      FeatureFlagRepository = featureFlagRepository;
    }

    private IDatabaseRepository DatabaseRepository { get; }
    private IUserAuthoriser UserAuthoriser { get; }
    private IFeatureFlagRepository FeatureFlagRepository { get; }

    [HttpGet]
    [Route("{userID}/databases")]
    public IEnumerable<Master.Models.Database> GetDatabases(GlobalIdentifier userID)
    {
      var resolvedUserId = LookupUserId(userID);
      // The authorisation call, a warning callback and the legacy API feature flag all go to
      // LegacyApiAuthzHelper. The warning is only a callback, so nothing is logged here unless the
      // helper calls it.
      LegacyApiAuthzHelper.AuthzWithLogMaybeThrow(
        () => { UserAuthoriser.AuthoriseCanAdministerUserOrIsCurrentUser(resolvedUserId); },
        () =>
        {
          // The three arguments fill the organisation.id, username and user.id placeholders in
          // order, as NLog structured properties.
          Logger.Warn(
            "rebates/api/users/userID/databases endpoint accessed without required auth (STAR-380) Org: {organisation.id} " +
            "Requesting user: {username} Requested user ID: {user.id}",
            AppContext.Organisation.ID, AppContext.Username, resolvedUserId);
        }, FeatureFlagRepository.Feature_LegacyApiAuthN);
      // The endpoint hit is logged only after the authorisation step returns.
      DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
      return DatabaseRepository.GetAllForUser(resolvedUserId);
    }
  }
}
