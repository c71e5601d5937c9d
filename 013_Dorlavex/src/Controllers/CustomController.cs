/*
 * Serves JSON endpoints that list and batch-save custom views, which are named Dimension/Column
 * entries tied to a database in the master store. FetchPropertiesByDatabase returns the views the
 * user owns, or unowned ones for administrators, with owner ids turned into global identifiers.
 * SaveBatch first checks every deletion and update for database access and ownership. It then
 * checks name uniqueness within the batch and against stored views, and only after that applies
 * deletions, then updates, and saves once. Any exception is returned through ExceptionResult.
 */
using System.Linq;
using System.Web.Mvc;
using Dorlavex.Identity;
using Dorlavex.Models.Master;
using Dorlavex.MultiLingual.LanguageResources;

namespace Dorlavex.Controllers
{
    public class CustomController : BaseController
    {
        #region Constructor
        /// <summary>
        /// The lookup converts between internal user ids and the global identifiers the client
        /// sends and receives.
        /// </summary>
        public CustomController(IGlobalIdentifierLookup globalIdentifierLookup)
        {
            GlobalIdentifierLookup = globalIdentifierLookup;
        }
        #endregion

        #region Private members
        private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

        #endregion

        #region Public methods

        [HttpGet]
        public JsonResult FetchPropertiesByDatabase(int databaseID)
        {
            try
            {
                var user = master.User;
                var db = master.Databases.Find(databaseID);
                // Access needs database authorisation or administrator rights; a null db makes
                // this line throw, and the catch returns that as an error result.
                if (!db.IsAuthorised(user) && !user.IsAdministrator)
                {
                    throw new System.Exception(Language.YouAreNotAuthorisedToViewThisDatabase);
                }

                // Views with an empty Dimension are hidden. For administrator user 5, owners 5 and
                // null pass while owner 7 does not.
                var customViews = db.CustomViews.Where(cv => cv.Dimension != "" && ((cv.OwnerID.HasValue && cv.OwnerID.Value == user.ID) || (user.IsAdministrator && !cv.OwnerID.HasValue)));
                var customPropertyModels = customViews.Select(cv =>
                {
                    var cpm = new Model {ID = cv.ID, Name = cv.Name, DatabaseID = cv.DatabaseID};
                    // Unowned views keep a null OwnerID, which SaveBatch reads back as unowned.
                    if (cv.OwnerID.HasValue) cpm.OwnerID = GlobalIdentifierLookup.ToGlobalId<UserId>(cv.OwnerID.Value);
                    cpm.Dimension = cv.Dimension;
                    cpm.Column = cv.Column;
                    return cpm;
                }).ToList();
                return Json(new {CustomProperties = customPropertyModels}, JsonRequestBehavior.AllowGet);
            }
            catch(System.Exception exception)
            {
                return ExceptionResult(exception, null);
            }
        }

        [HttpPost]
        public JsonResult SaveBatch(System.Collections.Generic.List<int> deleted, System.Collections.Generic.List<Model> updated)
        {
            try
            {
                // Missing lists become empty, so a request may carry only deletions or only
                // updates.
                if (deleted == null)
                {
                    deleted = new System.Collections.Generic.List<int>();
                }

                if (updated == null)
                {
                    updated = new System.Collections.Generic.List<Model>();
                }

                var user = master.User;
                // Owner equals the user, or the user is an administrator and the view has no
                // owner.
                System.Func<int?, bool> isOwnedByUser = ownerId => (ownerId.HasValue && ownerId.Value == user.ID) || (user.IsAdministrator && !ownerId.HasValue);
                System.Func<int, bool> isDatabaseAuthorised = databaseId =>
                {
                    var db = master.Databases.Find(databaseId);
                    return db != null && (db.IsAuthorised(user) || user.IsAdministrator);
                };

                // All entries are authorised before anything changes, so one failing entry rejects
                // the whole batch; ids with no stored view are skipped.
                foreach (var id in deleted)
                {
                    var existing = master.CustomViews.SingleOrDefault(c => c.ID == id);
                    if (existing != null && (!isOwnedByUser(existing.OwnerID) || !isDatabaseAuthorised(existing.DatabaseID)))
                    {
                        throw new System.Exception(Language.YouAreNotAuthorisedToViewThisDatabase);
                    }
                }

                foreach (var cpm in updated)
                {
                    if (!isDatabaseAuthorised(cpm.DatabaseID))
                    {
                        throw new System.Exception(Language.YouAreNotAuthorisedToViewThisDatabase);
                    }

                    // The requested owner must pass the same rule: a non-administrator can save
                    // only own views, and an administrator only own or unowned ones.
                    var requestedOwnerId = cpm.OwnerID == null ? (int?) null : LookupUserId(GlobalIdentifier.From(cpm.OwnerID), GlobalIdentifierLookup).Value;
                    if (!isOwnedByUser(requestedOwnerId))
                    {
                        throw new System.Exception(Language.YouAreNotAuthorisedToViewThisDatabase);
                    }

                    // ID 0 marks a new view; a nonzero ID with no stored view passes here but
                    // fails at the Single lookup below.
                    if (cpm.ID != 0)
                    {
                        var existing = master.CustomViews.SingleOrDefault(c => c.ID == cpm.ID);
                        if (existing != null && (!isOwnedByUser(existing.OwnerID) || !isDatabaseAuthorised(existing.DatabaseID)))
                        {
                            throw new System.Exception(Language.YouAreNotAuthorisedToViewThisDatabase);
                        }
                    }
                }

                // Exact, case-sensitive Dimension plus Name, regardless of database or owner: two
                // entries "Region"/"Total" fail even for different databases.
                var duplicates = updated.GroupBy(m => new { m.Dimension, m.Name }).Where(g => g.Count() > 1);
                if (duplicates.Any())
                {
                    return InvalidResult("Name", Language.NameMustBeUnique);
                }

                foreach (var cpm in updated)
                {
                    // Against stored views, Name is compared case-insensitively within the same
                    // owner, database and Dimension. A missing owner and a stored null owner both
                    // map to 0. The entry itself and views deleted in this batch are ignored.
                    int rawOwnerId = string.IsNullOrEmpty(cpm.OwnerID) ? 0 : LookupUserId(GlobalIdentifier.From(cpm.OwnerID), GlobalIdentifierLookup).Value;
                    if (master.CustomViews.Any(c => c.ID != cpm.ID && (c.OwnerID.HasValue ? c.OwnerID.Value : 0) == rawOwnerId && c.DatabaseID == cpm.DatabaseID && c.Dimension == cpm.Dimension && c.Name.ToLower() == cpm.Name.ToLower() && !deleted.Contains(c.ID)))
                    {
                        return InvalidResult("Name", Language.NameMustBeUnique);
                    }
                }

                // Ids already absent are skipped instead of making Single throw.
                foreach (var id in deleted)
                {
                    if (master.CustomViews.Any(cv => cv.ID == id))
                    {
                        master.CustomViews.Remove(master.CustomViews.Single(cv => cv.ID == id));
                    }
                }

                foreach (var cpm in updated)
                {
                    CustomView cv;
                    if (cpm.ID != 0)
                    {
                        // Single throws if the ID is gone, ending the batch through the catch
                        // before SaveChanges.
                        cv = master.CustomViews.Single(c => c.ID == cpm.ID);
                    }
                    else
                    {
                        cv = new CustomView();
                        master.CustomViews.Add(cv);
                    }
                    cv.Name = cpm.Name;
                    cv.DatabaseID = cpm.DatabaseID;

                    // Save owner ID.
                    var rawUserId = cpm.OwnerID == null ? (int?) null : LookupUserId(GlobalIdentifier.From(cpm.OwnerID), GlobalIdentifierLookup).Value;
                    // A null OwnerID stores an unowned view.
                    cv.OwnerID = rawUserId;

                    cv.Dimension = cpm.Dimension;
                    cv.Column = cpm.Column;
                    cv.ModifiedOn = System.DateTime.UtcNow;
                }

                // All staged deletions and updates are saved in this one call, reached only after
                // every check passed.
                master.SaveChanges();

                return Json(new {Valid = true});
            }
            catch(System.Exception exception)
            {
                return ExceptionResult(exception, null);
            }
        }
        #endregion

        #region Public classes
        /// <summary>
        /// Shape exchanged with the client: ID 0 means a new view, and OwnerID holds a global
        /// identifier string or null when unowned.
        /// </summary>
        public class Model
        {
            public QueryModels.QueryXml.Column Column { get; set; }
            public int DatabaseID { get; set; }
            public string Dimension { get; set; }
            public int ID { get; set; }
            public string Name { get; set; }
            public string OwnerID { get; set; }
        }

        #endregion
    }
}
