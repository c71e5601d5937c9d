/*
 * An HTTP response that, once disposed, also disposes its content and deletes the file at the
 * given path, so the file lasts only as long as the response.
 */
using System.IO;
using System.Net.Http;

namespace Dorlavex.Controllers.API
{
    public class FileHttpResponseMessage : HttpResponseMessage
    {
        public FileHttpResponseMessage(string filePath)
        {
            FilePath = filePath;
        }

        private string FilePath { get; }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            this.Content.Dispose();
            File.Delete(FilePath);
        }
    }
}
