/*
 * Assembles what the FS app page needs to open one database: the current query, its metadata, user
 * and settings data, status properties and action-menu overrides. GetFSAppViewModel returns a full
 * page model with serialised JSON and loaded front-end assets. GetFSAppPayload returns the same
 * core data without user data, settings or assets. Both start from GetMetadataAndQuery, which
 * reads cached metadata, loads the query through the injected handler and adjusts its view. Both
 * then call the same status, override and designed-state helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dorlavex.Controllers.Handlers;
using Dorlavex.Database.Metadata;
using Dorlavex.Identity;
using Dorlavex.Json;
using Dorlavex.Master.Authorisers.Databases;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Database.Cube;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;
using Dorlavex.Master.Settings.TypedValues;
using Dorlavex.Master.Values;
using Dorlavex.Models.FS;
using static Dorlavex.Models.QueryViewModel;
using Dorlavex.QueryModels;
using Dorlavex.ViewModels;
using Shared.CQS;
using Shared.Extensions;
using Shared.Logging.Logger.ApplicationErrors;
using Shared.Sql.Connection;

namespace Dorlavex.Services
{
  public class FSAppService : IFSAppService
  {
    /// <summary>
    /// Turns a GetQueryQuery into the QueryXml that both entry points start from.
    /// </summary>
    private readonly IQueryHandler<GetQueryQuery, QueryXml> _getQueryHandler;
    /// <summary>
    /// The current requester, whose ID, username and profile ID select settings, favourites and
    /// profile permissions throughout.
    /// </summary>
    private readonly SharedModels.IAuthorisationRequestor _applicationUser;
    private readonly IApplicationErrorLogger _applicationErrorLogger;
    private readonly ICalendarContext _calendar;
    private readonly IFeatureFlagRepository _featureFlagRepository;
    private readonly ISystemSettingRepository _systemSettingRepository;
    private readonly ILicenceSettingContext _licenceSettings;
    private readonly IFavouriteContext _favouriteContext;
    private readonly IProfileSettingContext _profileSettingContext;
    private readonly IUserSettingRepository _userSettingRepository;
    private readonly IDatabaseAuthoriser _databaseAuthoriser;
    private readonly IGlobalIdentifierLookup _globalIdentifierLookup;
    private readonly IFederatedApiSettingsRepository _federatedApiSettingsRepository;

    public FSAppService(
      IQueryHandler<GetQueryQuery, QueryXml> getQueryHandler,
      SharedModels.IAuthorisationRequestor applicationUser,
      ICalendarContext calendar,
      IFeatureFlagRepository featureFlagRepository,
      ISystemSettingRepository systemSettingRepository,
      ILicenceSettingContext licenceSettings,
      IFavouriteContext favouriteContext,
      IProfileSettingContext profileSettings,
      IUserSettingRepository userSettingRepository,
      IApplicationErrorLogger applicationErrorLogger,
      IDatabaseAuthoriser databaseAuthoriser,
      IGlobalIdentifierLookup globalIdentifierLookup,
      IFederatedApiSettingsRepository federatedApiSettingsRepository)
    {
      _getQueryHandler = getQueryHandler;
      _applicationUser = applicationUser;
      _calendar = calendar;
      _featureFlagRepository = featureFlagRepository;
      _systemSettingRepository = systemSettingRepository;
      _licenceSettings = licenceSettings;
      _favouriteContext = favouriteContext;
      _profileSettingContext = profileSettings;
      _userSettingRepository = userSettingRepository;
      _applicationErrorLogger = applicationErrorLogger;
      _databaseAuthoriser = databaseAuthoriser;
      _globalIdentifierLookup = globalIdentifierLookup;
      _federatedApiSettingsRepository = federatedApiSettingsRepository;
    }

    /// <summary>
    /// Derives three menu flags. Saving a favourite is disabled only when the query has a favourite
    /// ID above 0 whose master record has a Solution; a query without a favourite gets ID 0, so
    /// saving stays enabled. Go-to-design follows the database authoriser. Managing statements is
    /// disabled unless the requester's profile has that setting true; a missing setting counts as
    /// false, and a null profile ID is looked up as 0.
    /// </summary>
    private ActionOverrides GetActionOverrides(Models.Master.DorlavexMaster dorlavexMaster, QueryXml query, int databaseId)
    {
      var query_FaveId = query.Fave?.ID ?? 0;
      var actionOverrides = new ActionOverrides();

      actionOverrides.DisableSaveFavourite = query_FaveId > 0 && dorlavexMaster.Favourites.Find(query_FaveId)?.Solution != null;
      actionOverrides.EnableGoToDesign = _databaseAuthoriser.CanDesignByID(databaseId);
      actionOverrides.DisableManageStatements = !(_profileSettingContext.FindByNameForProfile(_applicationUser.ProfileID.GetValueOrDefault(), "FinancialStatements_ManageCustomStatements")?.Value ?? false);

      return actionOverrides;
    }

    /// <summary>
    /// A database counts as designed once master holds at least one version row for its ID.
    /// </summary>
    private static bool IsDatabaseDesigned(Models.Master.DorlavexMaster dorlavexMaster, int databaseId)
    {
      return dorlavexMaster.Versions.Any(v => v.DatabaseID == databaseId);
    }

    /// <summary>
    /// A master SQL connection is opened only so the cube proxy can read BuildStartTime, and it is
    /// disposed before returning. LastVerified falls back to the metadata's LastBuiltOffset when
    /// the database record has none.
    /// </summary>
    private DatabaseStatusProperties GetDatabaseStatusProperties(Models.Master.Database database, DatabaseMetadata databaseMetadata)
    {
      var factory = new FailSafeCubeProxyFactory();
      using (var conn = new WrappedSqlConnection(Models.Master.DorlavexMaster.SqlConnection()))
      {
        return new DatabaseStatusProperties
        {
          Status = database.Status,
          IsSuspended = database.IsSuspended,
          DatabaseBuildStartTime = factory.CreateFromMasterSqlConnection(database.Name, conn, _applicationErrorLogger).BuildStartTime,
          LastBuilt = databaseMetadata.LastBuilt!.Value,
          LastVerified = database.LastVerified ?? databaseMetadata.LastBuiltOffset
        };
      }
    }

    /// <summary>
    /// Single throws unless the current master user has exactly one UserDatabase for this database.
    /// </summary>
    public async Task<FSAppViewModel> GetFSAppViewModel(Models.Master.Database database, Models.Master.DorlavexMaster dorlavexMaster, AppContext appContext)
    {
      var userDatabase = dorlavexMaster.User.UserDatabases.Single(udb => udb.DatabaseID == database.ID);

      var (userDatabaseMetadata, queryViewMetadata, query, databaseMetadata) = GetMetadataAndQuery(userDatabase, dorlavexMaster, appContext);

      // The user model carries licence flags, profile settings filtered to
      // FSUserModel.ProfileSettingKeys, and time zone. Language falls back to the default culture
      // when the user has no Language setting.
      var user = new FSUserModel
      {
        HasLicence = _licenceSettings.Licence_Financial_Statements,
        HasBfLicense = _licenceSettings.Licence_Budgeting_And_Forecasting,
        Profiles = _profileSettingContext.GetAllForProfile(_applicationUser.ProfileID.GetValueOrDefault()).Where(s => FSUserModel.ProfileSettingKeys.Contains(s.Name!)).ToList(),
        Language = _userSettingRepository.GetAllSettingsForUser(AdministrableUserId.FromBypassAuth(_applicationUser.ID)).FirstOrDefault(setting => setting.Name == "Language")?.Value ?? LanguageHelper.GetDefaultCulture(),
        ID = _applicationUser.ID,
        Username = _applicationUser.Username,
        Type = "app",
        TimeZone = dorlavexMaster.User.Timezone
      };

      // These helpers are shared with GetFSAppPayload, so both paths report the same status and
      // menu state.
      var databaseStatusProps = GetDatabaseStatusProperties(database, databaseMetadata);
      var actionMenuOverrides = GetActionOverrides(dorlavexMaster, query, database.ID);
      var databaseIsDesigned = IsDatabaseDesigned(dorlavexMaster, database.ID);

      // Head and Body markup for the page are resolved from the app context and the
      // FSAppBranchIdentifier system setting.
      var frontEndAssetLoader = new GetFsAppAssets();
      var frontEndAssets = await frontEndAssetLoader.Handle(new GetFsAssetsQuery
      {
        AppContext = appContext,
        FSAppBranchIdentifier = _systemSettingRepository.FSAppBranchIdentifier
      });

      var settings = new FSSettingsModel
      {
        FeatureFlags = _featureFlagRepository,
        Version = Shared.DLLVersioning.GetProductVersion()!,
        LicenceName = _licenceSettings.Licence_Name!,
        UserSettings = FSUserStyleSettings.Retrieve(_userSettingRepository, _applicationUser.ID),
        FederatedApiUrl = _federatedApiSettingsRepository.FederatedApiUrl
      };

      // User and user-database metadata are serialised with the global identifier lookup's
      // settings; for the user, these are built from StandardJsonSerializerSettings. The query,
      // view metadata and settings use Newtonsoft defaults. HasMangeStatementPermission reads the
      // same profile setting as DisableManageStatements, but from the filtered Profiles list, and
      // gives false when it is absent.
      return new()
      {
        DatabaseId = database.ID,
        Body = frontEndAssets.Body,
        Head = frontEndAssets.Head,
        QueryJson = Newtonsoft.Json.JsonConvert.SerializeObject(query),
        QueryViewMetadataJson = Newtonsoft.Json.JsonConvert.SerializeObject(queryViewMetadata),
        UserDatabaseMetadataJson = Newtonsoft.Json.JsonConvert.SerializeObject(userDatabaseMetadata, _globalIdentifierLookup.AsSerializerSettings()),
        UserJson = Newtonsoft.Json.JsonConvert.SerializeObject(user, _globalIdentifierLookup.AsSerializerSettings(StandardJsonSerializerSettings.Settings)),
        SettingsJson = Newtonsoft.Json.JsonConvert.SerializeObject(settings),
        DatabaseStatusProps = databaseStatusProps,
        ActionMenuOverrides = actionMenuOverrides,
        DatabaseIsDesigned = databaseIsDesigned,
        PageTitle = userDatabaseMetadata.Name,
        HasMangeStatementPermission = user.Profiles.SingleOrDefault(p => p.Name == "FinancialStatements_ManageCustomStatements")?.Value ?? false
      };
    }

    /// <summary>
    /// Returns the query, metadata, overrides and status without assets or serialisation. Status is
    /// read from the UserDatabase's own Database navigation rather than from a separate argument.
    /// </summary>
    public FSAppPayload GetFSAppPayload(Models.Master.UserDatabase userDatabase, Models.Master.DorlavexMaster dorlavexMaster, AppContext appContext)
    {
      var (userDatabaseMetadata, queryViewMetadata, query, databaseMetadata) = GetMetadataAndQuery(userDatabase, dorlavexMaster, appContext);

      var actionMenuOverrides = GetActionOverrides(dorlavexMaster, query, userDatabase.DatabaseID);
      var databaseIsDesigned = IsDatabaseDesigned(dorlavexMaster, userDatabase.DatabaseID);
      var databaseStatusProps = GetDatabaseStatusProperties(userDatabase.Database, databaseMetadata);

      return new(query, queryViewMetadata, userDatabaseMetadata, actionMenuOverrides, databaseIsDesigned, databaseStatusProps);
    }

    /// <summary>
    /// Database and user-database metadata come from the app-context caches and are generated on a
    /// miss. The view metadata is built fresh on every call.
    /// </summary>
    private (Models.Master.UserDatabaseMetadata userDatabaseMetadata, Models.Master.QueryViewMetadata queryViewMetadata, QueryXml query, DatabaseMetadata databaseMetadata) GetMetadataAndQuery(Models.Master.UserDatabase userDatabase, Models.Master.DorlavexMaster dorlavexMaster, AppContext appContext)
    {
      var databaseMetadata = appContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(userDatabase.Database.Name);
      var userDatabaseMetadata = appContext.Cache.UserDatabaseMetadataCache.GetOrGenerateValue(userDatabase);
      var queryViewMetadata = new Models.Master.QueryViewMetadata(dorlavexMaster, appContext.Cache, userDatabase, _calendar, new App.Settings.NextGenModesSetting(appContext));

      var query = _getQueryHandler.Handle(new GetQueryQuery
      {
        DatabaseID = userDatabase.DatabaseID,
        DatabaseMetadata = databaseMetadata,
        FavouriteContext = _favouriteContext,
        UserDatabase = userDatabase,
        UserDatabaseMetadata = userDatabaseMetadata,
        UserID = _applicationUser.ID
      });

      // A query whose view kind is Chart opens as Grid; other kinds pass through unchanged.
      if (query.View.Kind == "Chart")
      {
        query.View.Kind = "Grid";
      }

      // If no Fave.ID, New Statement, Need to Select Top Level Dimension Field based on ID of Statement
      if (query.Fave == null)
      {
        // Single throws unless exactly one statement in the metadata has the view's StatementID; a
        // null top-level dimension leaves the levels untouched.
        var topDimension = userDatabaseMetadata.Statements.Single(s => s.ID == query.View.FinancialStatement.StatementID).TopLevelDimension;
        if (topDimension != null)
        {
          query.View.Levels.Add(new(topDimension));
        }
      }
      return new(userDatabaseMetadata, queryViewMetadata, query, databaseMetadata);
    }
  }
}
