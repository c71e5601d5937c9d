/*
 * Swaps an HTTP response's output writer for an in-memory StringWriter on construction and
 * restores the original on Dispose, so text written in between can be read back through ToString.
 */
using System;
using System.IO;
using System.Web;

namespace Dorlavex.Areas.Administration.Controllers
{
    public class ResponseCapture : IDisposable
    {
        private readonly TextWriter originalWriter;
        private readonly HttpResponseBase response;
        private StringWriter localWriter;

        public ResponseCapture(HttpResponseBase response)
        {
            this.response = response;
            originalWriter = response.Output;
            localWriter = new StringWriter();

            response.Output = localWriter;
        }

        public void Dispose()
        {
            // The null check makes repeated Dispose calls harmless; ToString must be called before
            // Dispose, because Dispose releases the buffer.
            if (localWriter != null)
            {
                localWriter.Dispose();
                localWriter = null;
                response.Output = originalWriter;
            }
        }

        public override string ToString()
        {
            localWriter.Flush();
            return localWriter.ToString();
        }
    }
}
