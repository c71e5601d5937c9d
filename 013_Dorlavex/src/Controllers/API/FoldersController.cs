/*
 * A Web API controller whose single action returns every folder from the injected IFolderContext.
 * The stored Folder models are passed through as they are, without mapping to API types.
 */
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Shared.Web.ActionFilters;
using System.Collections.Generic;
using System.Web.Http;

namespace Dorlavex.Controllers.API
{
    [RoutePrefix("api/folders")]
    [OperationNaming]
    public class FoldersController : ApiController
    {
        private IFolderContext Folders { get; }

        public FoldersController(IFolderContext folders)
        {
            Folders = folders;
        }

        public IEnumerable<Folder> GetFolders()
        {
            return Folders.GetAll();
        }
    }
}
