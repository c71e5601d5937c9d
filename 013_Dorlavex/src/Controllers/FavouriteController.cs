/*
 * Serves favourites, which are stored query definitions tied to a database. It provides JSON
 * endpoints to delete, fetch and list them, and views that render one favourite inside a page or
 * iframe. Embed and External both call GetMetadatasForUserOfFavourite and then
 * CreateEmbedFavouriteViewModel. External is reached anonymously by an external ID, so it first
 * impersonates the favourite's owner; lookups, metadata and translations then run as that owner,
 * and it may switch to the financial-statements app model. Grid filters the favourites visible to
 * the current user into a DataTable and hands it to the Table extension together with the client's
 * request.
 */
using CSharpFunctionalExtensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Newtonsoft.Json;
using Dorlavex.Content.help;
using Dorlavex.Extensions;
using Dorlavex.Identity;
using Dorlavex.Json;
using Dorlavex.Models.Master;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.Security.Filters;
using Dorlavex.SharedModels;
using Dorlavex.ViewModels;
using Dorlavex.Database.Metadata;
using Dorlavex.Master;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Master.Repositories;
using Dorlavex.QueryModels;
using Dorlavex.Rebates.Models;
using Language = Dorlavex.MultiLingual.LanguageResources.Language;
using Favourite = Dorlavex.Master.Models.Favourite;
using User = Dorlavex.Models.Master.User;

namespace Dorlavex.Controllers
{
    /// <summary>
    /// Works from the injected services held in the read-only properties below, plus the master
    /// context and AppContext that it uses from Base2Controller.
    /// </summary>
    public class FavouriteController : Base2Controller
    {
        public FavouriteController(
            ILicenceSettingContext licenceSettings,
            ISystemSettingRepository systemSettings,
            IFavouriteContext favourites,
            IAuthorisationRequestor authorisationRequestor,
            IFeatureFlagRepository featureFlagRepository,
            ISystemSettingRepository systemSettingsRepository,
            IGlobalIdentifierLookup globalIdentifierLookup
            )
        {
            LicenceSettings = licenceSettings;
            SystemSettings = systemSettings;
            Favourites = favourites;
            AuthorisationRequestor = authorisationRequestor;
            FeatureFlagRepository = featureFlagRepository;
            SystemSettingsRepository = systemSettingsRepository;
            GlobalIdentifierLookup = globalIdentifierLookup;
        }

        private ILicenceSettingContext LicenceSettings { get; }
        /// <summary>
        /// SystemSettings and SystemSettingsRepository come from separate constructor arguments of
        /// the same interface: the first gates external links in External, and the second supplies
        /// the FS app branch identifier.
        /// </summary>
        private ISystemSettingRepository SystemSettings { get; }
        private IFavouriteContext Favourites { get; }
        private IAuthorisationRequestor AuthorisationRequestor { get; }
        private IFeatureFlagRepository FeatureFlagRepository { get; }
        private ISystemSettingRepository SystemSettingsRepository { get; }
        private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

        /// <summary>
        /// Removes the favourite through IFavouriteContext and answers with an empty JSON object;
        /// any exception is passed to ExceptionResult instead of propagating.
        /// </summary>
        [HttpPost]
        public JsonResult Delete(int id)
        {
            try
            {
                Favourites.Delete(id);

                return Json(new { });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Renders a favourite for the signed-in user inside an iframe. Checks run in a fixed
        /// order: the "Favourites" authorisation, then the favourite, then its database, then
        /// whether that database is ready; each failure throws with a localised message. GetByID
        /// supplies the Favourite model for the view, while master.Favourites.Find supplies the
        /// entity that carries the IsAuthorised checks.
        /// </summary>
        [HttpGet]
        [AllowIFrame]
        public ActionResult Embed(int id)
        {
            AuthorisationRequestor.Authorise("Favourites");

            var favourite = Favourites.GetByID(id, true);
            var entityFavourite = master.Favourites.Find(id);
            if (!entityFavourite.IsAuthorised(master.User))
            {
                throw new Exception(Language.YouAreNotAuthorisedToViewThisFavourite);
            }

            if (!entityFavourite.Database.IsAuthorised(this.master.User))
            {
                throw new Exception(Language.YouAreNotAuthorised);
            }

            if (!this.master.DatabaseIsReady(entityFavourite.Database))
            {
                throw new Exception(Language.DatabaseIsUnavailable);
            }

            // Metadata is resolved for the current user, so it reflects that user's own link to
            // the favourite's database.
            var (userDatabaseMetadata, databaseMetadata) = GetMetadatasForUserOfFavourite(master.User, favourite);

            var model = this.CreateEmbedFavouriteViewModel(favourite, userDatabaseMetadata, databaseMetadata);
            return View(EMBEDDED_VIEW_NAME, model);
        }

        /// <summary>
        /// Anonymous entry point keyed by the favourite's external ID. Links disabled in system
        /// settings, a blank ID, an unknown ID, and a favourite without an owner all produce the
        /// same "no longer available" view. A signed-in visitor is redirected to the normal
        /// Query/Favourite page before the owner check is reached.
        /// </summary>
        [HttpGet]
        [AllowAnonymous, AllowIFrame]
        [ExternalViewErrorHandler(ErrorMessageResourceName = "ThereIsAnErrorWithTheFavourite")]
        public async Task<ActionResult> External(string id)
        {
            if (!this.SystemSettings.External_Links || string.IsNullOrWhiteSpace(id))
                return View(STANDARD_VIEW_NAME,
                    CreateStandardExternalErrorViewModel(Language.ThisFavouriteIsNoLongerAvailable));

            Favourite favourite = this.Favourites.GetByExternalID(id);

            if (favourite == null)
                return View(STANDARD_VIEW_NAME,
                    CreateStandardExternalErrorViewModel(Language.ThisFavouriteIsNoLongerAvailable));

            if (this.IsUserSignedIn)
                return RedirectToAction("Favourite", "Query", new {id = favourite.ID});

            if (favourite.OwnerID == null)
                return View(STANDARD_VIEW_NAME,
                    CreateStandardExternalErrorViewModel(Language.ThisFavouriteIsNoLongerAvailable));

            // Impersonation has to happen before the metadata and view model are built, so that
            // query access and localisation use the owner's identity. The language cookie and
            // thread culture are then set after the owner has been applied for localisation.
            var owner = this.Favourites.GetOwner(favourite.ID);
            this.AppContext.Master.ImpersonateForQuery(owner);
            this.AppContext.Master.ImpersonateForLocalization(owner); //for translations
            this.SetLanguageCookieAndThreadCulture();

            // Metadata is built for the owner's user entity rather than master.User, since no user
            // is signed in on this path.
            var userEntity = master.Users.Find(owner.ID);
            var (userDatabaseMetadata, databaseMetadata) = GetMetadatasForUserOfFavourite(userEntity, favourite);
            // The FS grid model replaces the standard one only when three conditions all hold: the
            // database is a finance database, the financial-statements licence and the FSApp flag
            // are both on, and the query XML is a finance query. For example, a finance database
            // with the licence and flag on but a non-finance query keeps the standard embed model.
            var useFSAppEnabled = this.LicenceSettings.Licence_Financial_Statements && this.FeatureFlagRepository.Feature_FSApp;
            var isFinanceFavourite = QueryXml.FromXml(favourite.Xml).IsFinance();
            BaseStandardViewModel model =
                this.CreateEmbedFavouriteViewModel(favourite, userDatabaseMetadata, databaseMetadata);

            if (databaseMetadata.IsFinance && useFSAppEnabled && isFinanceFavourite)
            {
                model = await CreateExternalFSGridViewModel(favourite, userDatabaseMetadata, databaseMetadata);
            }

            return View(EMBEDDED_VIEW_NAME, model);
        }

        /// <summary>
        /// Returns the full definition of a favourite for editing, including the parsed QueryXml.
        /// Administrators skip the per-favourite authorisation check. Description is taken from the
        /// notes stored inside the query XML, and a null OwnerID is sent as 0.
        /// </summary>
        [HttpGet]
        public JsonResult Fetch(int id)
        {
            try
            {
                var entity = master.Favourites.Find(id);

                if (!master.User.IsAdministrator && !entity.IsAuthorised(master.User))
                {
                    throw new Exception(Language.YouAreNotAuthorisedToViewThisFavourite);
                }

                var queryXml = entity.QueryXml;

                return Json(
                    new
                    {
                        ID = entity.ID,
                        Name = entity.Name,
                        Description = queryXml.Fave.Notes,
                        DatabaseID  = entity.DatabaseID,
                        QueryXml  = queryXml,
                        Folders  = entity.Folders.Select(g => g.ID).ToList(),
                        Users  = entity.UserFavourites.Select(uf => uf.UserID).ToList(),
                        OwnerID  = entity.OwnerID == null ? 0 : entity.OwnerID.Value
                    },
                    JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Lists the favourites owned by userID on databaseID, sorted by name. solution is null
        /// when a favourite has no Solution.
        /// </summary>
        [HttpGet]
        public JsonResult FetchByDatabaseIDAndOwnerID(int databaseID, int userID)
        {
            try
            {
                var results = new List<dynamic>();

                foreach (var favourite in master.Favourites.Where(f => f.DatabaseID == databaseID && f.OwnerID == userID).OrderBy(f => f.Name))
                {
                    results.Add(new
                    {
                        id = favourite.ID,
                        name = favourite.Name,
                        solution = favourite.Solution?.Name
                    });
                }

                return Json(results, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Returns the same fields as Fetch except QueryXml. LINQ Single throws for an unknown ID,
        /// and that exception is then turned into an ExceptionResult.
        /// </summary>
        [HttpGet]
        public JsonResult FetchMetadata(int id)
        {
            try
            {
                var entity = master.Favourites.Single(f => f.ID == id);

                if (!master.User.IsAdministrator && !entity.IsAuthorised(master.User))
                {
                    throw new Exception(Language.YouAreNotAuthorisedToViewThisFavourite);
                }

                var queryXml = entity.QueryXml;

                return Json(
                    new
                    {
                        ID = entity.ID,
                        Name = entity.Name,
                        Description = queryXml.Fave.Notes,
                        DatabaseID = entity.DatabaseID,
                        Folders = entity.Folders.Select(g => g.ID).ToList(),
                        Users = entity.UserFavourites.Select(uf => uf.UserID).ToList(),
                        OwnerID = entity.OwnerID == null ? 0 : entity.OwnerID.Value
                    },
                    JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Builds the favourites list. Each favourite is tested in order: the user's authorisation,
        /// then Group, Name and Database, where an empty parameter means no filter. The database
        /// check then throws for the whole request if any remaining favourite's database is not
        /// authorised for a non-administrator.
        /// </summary>
        [HttpPost]
        public JsonResult Grid(Dorlavex.Extensions.Table.Request request, string Group, string Database, string Name, bool? NoLink)
        {
            var user = master.User;

            // Columns that are hidden further down stay in the rows, because the NameLink
            // formatter reads ID, Name, IsNew and IsAvailable.
            var data = new DataTable();
            data.Columns.Add("ID", typeof(int));
            data.Columns.Add("IsNew", typeof(bool));
            data.Columns.Add("Name", typeof(string));
            data.Columns.Add("NameLink", typeof(string));
            data.Columns.Add("Description", typeof(string));
            data.Columns.Add("Database", typeof(string));
            data.Columns.Add("DatabaseID", typeof(int));
            data.Columns.Add("Group", typeof(string));
            data.Columns.Add("Owner", typeof(string));
            data.Columns.Add("CanEdit", typeof(bool));
            data.Columns.Add("CanDelete", typeof(bool));
            data.Columns.Add("IsAvailable", typeof(bool));

            foreach (var favourite in master.Favourites)
            {
                if (!favourite.IsAuthorised(user))
                {
                    continue;
                }

                // Group must equal one of the folder names returned by Groups(user) exactly; for
                // example, "Sales" does not match "Sales EU".
                if (!string.IsNullOrEmpty(Group))
                {
                    if (!favourite.Groups(user).Contains(Group))
                    {
                        continue;
                    }
                }

                if (!string.IsNullOrEmpty(Name))
                {
                    // The name filter is a case-insensitive substring match, so "inv" matches
                    // "Invoices".
                    if (!favourite.Name.ToLower().Contains(Name.ToLower()))
                    {
                        continue;
                    }
                }

                if (!string.IsNullOrEmpty(Database))
                {
                    // Database is compared with the database ID as text, so "7" matches database 7
                    // but "07" does not.
                    if ($"{favourite.Database.ID}" != Database)
                    {
                        continue;
                    }
                }

                if (!master.Databases.Find(favourite.DatabaseID).IsAuthorised(master.User) && !master.User.IsAdministrator)
                {
                    throw new Exception(Language.YouAreNotAuthorisedToViewThisDatabase);
                }

                var row = data.NewRow();
                row["ID"] = favourite.ID;
                // IsNew comes from the current user's UserFavourite link and is false when there
                // is none; Single requires that there is at most one such link per user.
                row["IsNew"] = favourite.UserFavourites.Any(uf => uf.UserID == user.ID) ? favourite.UserFavourites.Single(uf => uf.UserID == user.ID).IsNew : false;
                row["Name"] = favourite.Name;
                row["NameLink"] = favourite.Name;

                var description = favourite.QueryXml.Fave.Notes;

                // Long notes are cut to 100 characters plus an ellipsis; a 150-character note
                // becomes 101 characters.
                if (!string.IsNullOrEmpty(description) && description.Length > 100)
                {
                    description = description.Substring(0, 100) + "…";
                }

                row["Description"] = description;
                row["Database"] = favourite.Database.DisplayName;
                row["DatabaseID"] = favourite.Database.ID;
                row["Group"] = string.Join(", ", favourite.Groups(user).ToArray());
                row["Owner"] = favourite.Owner?.Name;
                row["CanEdit"] = favourite.IsEditable(user);
                // Deletion is allowed for administrators, for favourites in the user's own
                // Favourites collection, and for any favourite the user is linked to through
                // UserFavourites.
                row["CanDelete"] = user.IsAdministrator || user.Favourites.Contains(favourite) || user.UserFavourites.Any(uf => uf.FavouriteID == favourite.ID);
                row["IsAvailable"] = master.DatabaseIsReady(favourite.Database);

                data.Rows.Add(row);
            }

            // Sorting falls back to Name when the request gives no sort column.
            if (string.IsNullOrEmpty(request.SortColumn))
            {
                request.SortColumn = "Name";
            }

            var table = new Dorlavex.Extensions.Table(data)
            {
                KeyField = "ID"
            };

            table.Columns.Single(c => c.Name == "ID").IsVisible = false;
            // The raw Name column is hidden, but the formatter still reads it to HTML-encode the
            // text shown in NameLink.
            table.Columns.Single(c => c.Name == "Name").IsVisible = false;

            // When NoLink is true, no formatter is attached and NameLink keeps its plain value.
            if (!NoLink.HasValue || !NoLink.Value)
            {
                table.Columns.Single(c => c.Name == "NameLink").Formatter = (row, name) =>
                {
                    // A favourite whose database is not ready shows its icon, name and the
                    // Unavailable label with no link.
                    if (!((bool)row["IsAvailable"]))
                    {
                        return string.Format("<i class='ico-favourite-list ico12'></i> {0} (" + Language.Unavailable + ")", HttpUtility.HtmlEncode((string)row["Name"]));
                    }

                    var url = Url.Action(nameof(QueryController.Favourite), "Query", new { id = (int)row["ID"] });
                    var html = (bool)row["IsNew"] ? "<span class='label label-info right'> " + Language.New + "</span>" : "";

                    return string.Format("<a href='{0}'><i class='ico-favourite-list ico12'></i> {1}</a>{2}", url, HttpUtility.HtmlEncode((string)row["Name"]), html);
                };
            }

            table.Columns.Single(c => c.Name == "NameLink").Title = Language.Name;
            table.Columns.Single(c => c.Name == "Description").Title = Language.Description;
            table.Columns.Single(c => c.Name == "Database").Title = Language.Database;
            table.Columns.Single(c => c.Name == "Group").Title = Language.Folders;
            table.Columns.Single(c => c.Name == "Owner").Title = Language.Owner;
            table.Columns.Single(c => c.Name == "DatabaseID").IsVisible = false;
            table.Columns.Single(c => c.Name == "CanEdit").IsVisible = false;
            table.Columns.Single(c => c.Name == "CanDelete").IsVisible = false;
            table.Columns.Single(c => c.Name == "IsAvailable").IsVisible = false;
            table.Columns.Single(c => c.Name == "IsNew").IsVisible = false;

            // table.Process applies the request, including the defaulted sort column, to the
            // assembled rows.
            return Json(table.Process(data, request));
        }

        /// <summary>
        /// Builds the embedded-page model shared by Embed and both External outcomes. The KeyValues
        /// it sets carry the favourite ID, the query as JSON, the user metadata serialised with
        /// GlobalIdentifierConverter, the owner's username, the organisation name and the last
        /// build time.
        /// </summary>
        private BaseStandardViewModel CreateEmbedFavouriteViewModel(
            Favourite favourite,
            UserDatabaseMetadata userDatabaseMetadata,
            DatabaseMetadata databaseMetadata
        )
        {
            var model = CreateStandardViewModelFactory().CreateEmbeddedViewModel(favourite.Name);

            model.IncludeHeader = true;
            model.IncludeFooter = true;

            var ownerName = Favourites.GetOwner(favourite.ID).Username;

            model.LayoutClasses.Add("favourite");
            model.StylesheetBundleNames.Add("embedded-favourite");
            model.ScriptBundleNames.AddRange(new[]
            {
                "models-queryXml",
                "chart-api",
                "models-dataSources",
                "views-shared-query",
                "views-favourite-embed-index"
            });
            model.KeyValues.Add("favouriteID", favourite.ID);
            model.KeyValues.Add("queryXml", QueryXml.FromXml(favourite.Xml).ToJsonString());
            model.KeyValues.Add("databaseMetadata", JsonConvert.SerializeObject(userDatabaseMetadata, GlobalIdentifierConverter.AsSerializerSettings(GlobalIdentifierLookup)));
            model.KeyValues.Add("ownerName", ownerName);
            model.KeyValues.Add("organisationName", LicenceSettings.Licence_Name);
            model.KeyValues.Add("lastBuilt", databaseMetadata.LastBuilt);
            // isFSApp starts as false here; CreateExternalFSGridViewModel overwrites it through
            // the indexer because the key already exists.
            model.KeyValues.Add("isFSApp", false);
            model.KeyValues.Add("IsEmbedded", true);

            return model;
        }

        /// <summary>
        /// Starts from the standard embed model and adds to it. The GetFsAppAssets handler, given
        /// the configured branch identifier, supplies the head and body asset HTML. The method then
        /// flags the model as FS app and adds serialised app settings and a user object.
        /// </summary>
        private async Task<BaseStandardViewModel> CreateExternalFSGridViewModel(
            Favourite favourite,
            UserDatabaseMetadata userDatabaseMetadata,
            DatabaseMetadata databaseMetadata)
        {
            var model = CreateEmbedFavouriteViewModel(favourite, userDatabaseMetadata, databaseMetadata);

            var fsAppAssets = await new Handlers.GetFsAppAssets().Handle(new Handlers.GetFsAssetsQuery
            {
                AppContext = AppContext,
                FSAppBranchIdentifier = SystemSettingsRepository.FSAppBranchIdentifier,
            });

            model.ExternalAssetsHeadHtml = fsAppAssets.Head;
            model.ExternalAssetsBodyHtml = fsAppAssets.Body;
            model.KeyValues["isFSApp"] = true;

            var fsAppSettings = new
            {
                FeatureFlags = FeatureFlagRepository,
                AppVersion = "24.4.9.2",
                OrganisationName = LicenceSettings.Licence_Name
            };

            model.KeyValues["fsAppSettings"] = JsonConvert.SerializeObject(fsAppSettings);
            // No user is signed in on this path, so the user object has UserId 0, type
            // externalFavourite and the owner's language. It is serialised with
            // GlobalIdentifierConverter layered over the standard settings.
            model.KeyValues["user"] =
                JsonConvert.SerializeObject(new FSFavouriteUserModel()
                {
                    UserId = 0,
                    Type = "externalFavourite",
                    Language = Favourites.GetOwner(favourite.ID).Language
                },
                Dorlavex.Identity.GlobalIdentifierConverter.AsSerializerSettings(this.GlobalIdentifierLookup, StandardJsonSerializerSettings.Settings));

            return model;
        }

        /// <summary>
        /// Single requires the user to have exactly one UserDatabase for the favourite's database,
        /// and throws if there is none or more than one. Both metadata values come from AppContext
        /// caches, which generate them on a miss. The user-level value is keyed by the UserDatabase
        /// and the database-level value by the database name.
        /// </summary>
        private (UserDatabaseMetadata, DatabaseMetadata) GetMetadatasForUserOfFavourite(User userEntity, Favourite favourite)
        {
            var userDatabase = userEntity.UserDatabases.Single(ud => ud.DatabaseID == favourite.DatabaseID);
            var userDatabaseMetadata = this.AppContext.Cache.UserDatabaseMetadataCache.GetOrGenerateValue(userDatabase);
            var databaseMetadata = this.AppContext.Cache.DatabaseMetadataCache.GetOrGenerateValue(userDatabase.Database.Name);
            return (userDatabaseMetadata, databaseMetadata);
        }
    }
}
