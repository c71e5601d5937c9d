/*
 * Reads a whole multipart request into memory and turns each part into an UploadedFile holding its
 * file name, content stream and a type guessed from the extension. A request that is not multipart
 * is rejected with 415 Unsupported Media Type. Files add up in UploadedFiles, so a second call
 * appends to what the first one read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Dorlavex.Controllers.API;
using Dorlavex.Master.Abstractions;

namespace Dorlavex.ETL.FormDataUpload
{
    public class MultiPartFormDataUploadResultForStreaming
    {
        public async Task ProcessRequestAsync(HttpRequestMessage request)
        {
            if(!request.Content.IsMimeMultipartContent())
            {
                throw new HttpErrorException(HttpStatusCode.UnsupportedMediaType);
            }

            // The memory provider buffers every part rather than writing it to disk, so the
            // streams stay readable after the request has been read.
            var provider = new MultipartMemoryStreamProvider();

            var result = await request.Content.ReadAsMultipartAsync(provider);

            foreach(var httpContent in result.Contents)
            {
                var fileName = GetDeserializedFileName(httpContent);

                var file = new UploadedFile
                {
                    FileName = fileName,
                    Stream = await httpContent.ReadAsStreamAsync(),
                    FileType = DetectFileTypeFromFileName(fileName)
                };

                UploadedFiles.Add(file);
            }
        }

        public List<UploadedFile> UploadedFiles { get; } = new List<UploadedFile>();

        private static FileType DetectFileTypeFromFileName(string fileName)
        {
            var extension = Path.GetExtension(fileName);
            // The extension test ignores case: .ZIP maps to FileType.Csv, and any other extension
            // maps to FileType.OpenBin.
            return extension.Equals(".zip", StringComparison.InvariantCultureIgnoreCase)
                ? FileType.Csv
                : FileType.OpenBin;
        }

        /// <summary>
        /// Content-Disposition file names often arrive quoted. For example, "a.csv" in quotes
        /// parses as a JSON string to a.csv. Text that is not valid JSON throws, and the raw header
        /// value is returned instead.
        /// </summary>
        private static string GetDeserializedFileName(HttpContent httpContent)
        {
            var fileName = httpContent.Headers.ContentDisposition.FileName;
            try
            {
                return JsonConvert.DeserializeObject(fileName).ToString();
            }
            catch(Exception)
            {
                return fileName;
            }
        }

        public class UploadedFile
        {
            public string FileName { get; set; }
            public FileType FileType { get; set; }
            public Stream Stream { get; set; }
        }
    }
}
