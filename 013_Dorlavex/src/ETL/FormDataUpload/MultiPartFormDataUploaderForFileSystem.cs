/*
 * Saves the files of a multipart upload into a temporary folder that is unique to this instance,
 * renames each file to its client-supplied name, and records the form fields. Call
 * ProcessRequestAsync first. Then read FilePaths, FormValues or UploadedFilePath, and call
 * CleanUpDirectory when finished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Dorlavex.Controllers.API;
using Shared.Extensions;

namespace Dorlavex.ETL.FormDataUpload
{
    public class MultiPartFormDataUploaderForFileSystem
    {
        public MultiPartFormDataUploaderForFileSystem(string userSpecificTempDirectoryPath)
        {
            // A new GUID per instance keeps concurrent uploads by the same user in separate
            // folders.
            TempDirectoryPath = Path.Combine(userSpecificTempDirectoryPath, "Uploads", Guid.NewGuid().ToString());
        }

        public string OriginalFileName { get; private set; } //only works if one file is uploaded

        public List<string> FilePaths { get; } = new List<string>();
        public Dictionary<string, string> FormValues { get; } = new Dictionary<string, string>();
        /// <summary>
        /// Uses OriginalFileName, which holds only the last file processed. Before
        /// ProcessRequestAsync it is null, and Path.Combine throws.
        /// </summary>
        public string UploadedFilePath => Path.Combine(TempDirectoryPath, OriginalFileName);

        public string TempDirectoryPath { get; }

        public void CleanUpDirectory()
        {
            var uploadDirectory = new DirectoryInfo(TempDirectoryPath);

            if(!uploadDirectory.Exists) return;

            // DirectoryInfo.Delete() without the recursive flag fails on a non-empty folder, so
            // the contents are removed first.
            uploadDirectory.DeleteContents();
            uploadDirectory.Delete();
        }

        public async Task ProcessRequestAsync(HttpRequestMessage request)
        {
            // The directory must exist before the stream provider writes part files into it.
            Directory.CreateDirectory(TempDirectoryPath);

            var provider = new MultipartFormDataStreamProvider(TempDirectoryPath);
            var result = await request.Content.ReadAsMultipartAsync(provider);

            foreach(var key in provider.FormData.AllKeys)
            {
                // NameValueCollection joins repeated keys with commas, so a field sent twice is
                // stored as a single comma-separated value.
                FormValues[key] = provider.FormData[key];
            }

            foreach(var fileData in result.FileData)
            {
                // Path.GetFileName strips any directory part from the client's name, so the file
                // is renamed within TempDirectoryPath.
                OriginalFileName = Path.GetFileName(GetDeserializedFileName(fileData));
                var file = new FileInfo(fileData.LocalFileName);
                var newPath = Path.Combine(file.DirectoryName, OriginalFileName);

                file.MoveOrReplace(newPath);

                FilePaths.Add(file.FullName);
            }
        }

        static string GetDeserializedFileName(MultipartFileData fileData)
        {
            var fileName = fileData.Headers.ContentDisposition.FileName;
            try
            {
                // A quoted name such as "a.csv" parses as a JSON string to a.csv. An unquoted name
                // fails to parse and is used as it is.
                return JsonConvert.DeserializeObject(fileName).ToString();
            }
            catch(Exception)
            {
                return fileName;
            }
        }
    }
}
