/*
 * Runs GNU patch as a child process on one file, reads everything it writes, and turns any error
 * text or a report of failed hunks into an exception.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Shared.FilePatching
{
    public static class FilePatchingUtilities
    {
        /// <summary>
        /// Applies a unified diff to a file with GNU patch (patch.exe in <paramref name="gnuToolsPath"/>),
        /// ignoring whitespace. Throws when patch writes an error or reports failed hunks.
        /// </summary>
        public static void PatchFile(string filePath, string patchFilePath, string gnuToolsPath)
        {
            // -N skips a diff that looks reversed or already applied, and -p1 drops the first path
            // component of names in the diff.
            var startInfo = new ProcessStartInfo(Path.Combine(gnuToolsPath, "patch.exe"))
            {
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(filePath)),
                RedirectStandardError = true,
                RedirectStandardOutput = true,
                CreateNoWindow = true,
                Arguments = $"-Np1 --ignore-whitespace \"{filePath}\" \"{patchFilePath}\""
            };

            using (var patcherProcess = Process.Start(startInfo))
            {
                var warningsAndErrors = patcherProcess.StandardOutput.ReadToEnd();
                var errors = patcherProcess.StandardError.ReadToEnd();
                patcherProcess.WaitForExit();
                // Any non-blank error text fails the call, even when some hunks were applied.
                if (!string.IsNullOrWhiteSpace(errors))
                    throw new Exception("Could not update file.\n" + errors);
                // Patch reports rejected hunks on standard output, not as errors, so that text is
                // searched too.
                if (warningsAndErrors.Contains("hunks FAILED"))
                    throw new Exception("Could not update file.\n" + warningsAndErrors);
            }
        }
    }
}
