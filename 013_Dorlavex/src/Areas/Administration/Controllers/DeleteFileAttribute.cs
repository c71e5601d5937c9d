/*
 * Action filter that, after a result has executed, flushes the response and then deletes the file
 * behind any FilePathResult, so a file is served once and then removed from disk.
 */
using System.IO;
using System.Web.Mvc;

namespace Dorlavex.Areas.Administration.Controllers
{
    public class DeleteFileAttribute : ActionFilterAttribute
    {
        public override void OnResultExecuted(ResultExecutedContext filterContext)
        {
            filterContext.HttpContext.Response.Flush();

            // Check for FilePathResults
            FilePathResult fileResult = filterContext.Result as FilePathResult;
            if (fileResult != null && File.Exists(fileResult.FileName))
            {
                File.Delete(fileResult.FileName);
            }
        }
    }
}
