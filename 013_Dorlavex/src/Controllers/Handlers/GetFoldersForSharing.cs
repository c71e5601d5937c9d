/*
 * Lists the folders the current requestor may share into. It is gated by the ShareWithFolders
 * permission and returns an empty list without it.
 */
using Dorlavex.Identity;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.SharedModels;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Controllers.Handlers
{
    public class GetFoldersForSharing
    {
        public IAuthorisationRequestor AuthorisationRequestor { get; }
        public IFolderContext FolderContext { get; }

        public GetFoldersForSharing(IAuthorisationRequestor authorisationRequestor, IFolderContext folderContext)
        {
            AuthorisationRequestor = authorisationRequestor;
            FolderContext = folderContext;
        }

        public IEnumerable<Folder> Folders(bool limitToUser)
        {
            if (!AuthorisationRequestor.IsAuthorised("ShareWithFolders"))
                return Enumerable.Empty<Folder>();

            var userId = AuthorisationRequestor.ID;

            // limitToUser narrows the list to folders the requestor can post to. Otherwise every
            // folder is returned.
            if (limitToUser)
            {
                return FolderContext.GetAllPostableForUser(UserId.From(userId));
            }
            return FolderContext.GetAll();
        }
    }
}
