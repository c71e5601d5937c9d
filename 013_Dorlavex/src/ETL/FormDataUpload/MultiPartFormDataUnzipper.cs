/*
 * Expands uploaded .zip archives in place. Each path ending in .zip has its entries checked, is
 * extracted into a sibling folder named after the archive, and is then deleted. In the caller's
 * list, the archive's path is replaced by the extracted files, so that list is the method's only
 * output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;
using Shared;

namespace Dorlavex.ETL.FormDataUpload
{
    public class MultiPartFormDataUnzipper
    {
        public void UnzipFiles(List<string> filePaths)
        {
            // Loops over a snapshot, so the list can be edited inside the loop. Files added from
            // an archive are not revisited, so a zip inside a zip stays packed.
            foreach(var path in filePaths.ToList())
            {
                var file = new FileInfo(path);
                if(file.Extension != ".zip") continue;

                // For example, /up/data.zip is extracted into /up/data.
                var extractPath = Path.Combine(file.DirectoryName, Path.GetFileNameWithoutExtension(file.Name));

                // Runs before extraction, so a bad entry throws before anything is written or the
                // archive is removed.
                EnsureEntriesStayInFolder(file.FullName, extractPath);
                Utilities.UnzipAndDeleteFile(file.FullName, extractPath, ExtractExistingFileAction.OverwriteSilently);


                filePaths.Remove(path);
                // GetFiles lists only the top level of the folder, so files in the archive's
                // subfolders are not added to the list.
                filePaths.AddRange(Directory.GetFiles(extractPath));
            }
        }

        private static void EnsureEntriesStayInFolder(string zipPath, string extractPath)
        {
            // The trailing separator stops a sibling such as /up/data2 from passing the prefix
            // test for /up/data/.
            var basePath = Path.GetFullPath(extractPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            using(var zip = ZipFile.Read(zipPath))
            {
                foreach(var entry in zip.Entries)
                {
                    var targetPath = Path.GetFullPath(Path.Combine(basePath, entry.FileName));
                    // For example, entry ../x.txt resolves to /up/x.txt, fails this test and
                    // throws.
                    if(!targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new InvalidDataException($"Zip entry '{entry.FileName}' would be extracted outside of the target folder.");
                    }
                }
            }
        }
    }
}
