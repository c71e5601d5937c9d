/*
 * Folder administration endpoints guarded by the Folders permission: bulk delete, create or update
 * with the folder's user list, and a lookup of a folder's users as global identifiers. Save
 * replaces a folder's user assignments rather than merging them, removing all its UserFolder rows
 * and adding one per user passed in. Delete and Save turn any failure into ExceptionResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Dorlavex.Identity;
using Dorlavex.Models.Master;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.QueryModels;
using Dorlavex.Security.AntiForgery;
using Dorlavex.ViewModels;

namespace Dorlavex.Areas.Administration.Controllers
{
    public class FolderController : BaseController
    {
        public FolderController(IGlobalIdentifierLookup globalIdentifierLookup)
        {
            GlobalIdentifierLookup = globalIdentifierLookup;
        }

        private IGlobalIdentifierLookup GlobalIdentifierLookup { get; }

        [HttpPost]
        [DorlavexAntiForgery]
        public JsonResult Delete(List<int> folders)
        {
            try
            {
                Authorise("Folders");
                // A null list returns a validation error against Name instead of failing in the
                // loop.
                if (folders == null)
                {
                    return InvalidResult("Name", Language.NoIDsPassedToController);
                }

                foreach (int id in folders)
                {
                    // Single throws if an ID has no folder; the catch then returns ExceptionResult
                    // before SaveChanges, so none of the removals are saved.
                    master.Folders.Remove(master.Folders.Single(f => f.ID == id));
                }

                master.SaveChanges();

                return Json(new { });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        [HttpPost]
        [DorlavexAntiForgery]
        public JsonResult Save(int id, string name, bool canAcceptPost, GlobalIdentifier[] users)
        {
            try
            {
                Authorise("Folders");
                // Blank or whitespace-only names are rejected before any lookup.
                if (string.IsNullOrWhiteSpace(name))
                {
                    return InvalidResult("Name", Language.EnterAName);
                }

                // An ID of 0 creates a folder, which is saved at once so its generated ID can be
                // used for the user links below.
                if (id == 0)
                {
                    if (master.Folders.Any(f => f.Name == name))
                    {
                        return InvalidResult("Name", Language.NameMustBeUnique);
                    }

                    Folder folder = new Folder();
                    folder.Name = name;
                    folder.CanAcceptPost = canAcceptPost;
                    folder.NativeDashboard = false;
                    master.Folders.Add(folder);
                    master.SaveChanges();

                    id = folder.ID;
                }
                else
                {
                    // When updating, the folder's own row is excluded, so keeping its current name
                    // passes.
                    if (master.Folders.Any(f => f.Name == name && f.ID != id))
                    {
                        return InvalidResult("Name", Language.NameMustBeUnique);
                    }

                    Folder folder = master.Folders.Single(f => f.ID == id);
                    folder.Name = name;
                    folder.CanAcceptPost = canAcceptPost;
                    // NativeDashboard is set to false on every save, for new and existing folders
                    // alike.
                    folder.NativeDashboard = false;
                }

                // All existing user links for the folder are removed, so the posted users fully
                // replace them; a null users list leaves the folder with no users.
                if (master.UserFolders.Any(uf => uf.FolderID == id))
                {
                    foreach (UserFolder uf in master.UserFolders.Where(uf => uf.FolderID == id))
                    {
                        master.UserFolders.Remove(uf);
                    }
                }

                if (users != null)
                {
                    // Global identifiers are turned back into UserId values through LookupUserIds
                    // before each link row is added.
                    foreach (UserId userId in LookupUserIds(users, GlobalIdentifierLookup))
                    {
                        UserFolder userFolder = new UserFolder();
                        userFolder.FolderID = id;
                        userFolder.UserID = userId.Value;
                        master.UserFolders.Add(userFolder);
                    }
                }

                // One SaveChanges commits the name edits, link removals and new links together;
                // for a new folder this is its second save.
                master.SaveChanges();

                return Json(new { });
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }

        [HttpGet]
        public JsonResult Users(int folderID)
        {
            try
            {
                // The user IDs are materialised with ToList first so the conversion to global
                // identifiers runs in memory, not inside the database query; AllowGet is needed
                // because MVC refuses JSON for GET requests by default.
                return Json(new { data = master.UserFolders.Where(f => f.FolderID == folderID).Select(f => f.UserID).ToList().Select(userId => GlobalIdentifierLookup.ToGlobalId<UserId>(userId)).ToList() }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return ExceptionResult(ex);
            }
        }
    }
}
