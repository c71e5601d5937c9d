/*
 * Reads an image file from a physical path or a ~-prefixed virtual path and returns its bytes as a
 * Base64 string.
 */
using System;
using System.IO;
using System.Web;

namespace Shared.Web.Utilities
{
    public static class ServerUtilities
    {
        public static string EncodeDynamicLogo(string path, HttpContext httpContext)
        {
            // Expects a non-empty path. One trailing slash or backslash is removed, so ~/logo.png/
            // becomes ~/logo.png before mapping.
            if (path[path.Length - 1] == '/' || path[path.Length - 1] == '\\')
                path = path.Substring(0, path.Length - 1);

            // Resolve virtual path
            if (path[0] == '~')
            {
                path = httpContext.Server.MapPath(path);
            }

            //read the image and save it in the bytearray
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // The buffer is sized to the whole file, so the file is held in memory in one
                // piece.
                byte[] totalImage = new byte[fs.Length];
                fs.Read(totalImage, 0, Convert.ToInt32(fs.Length));
                // Convert it to base 64
                return Convert.ToBase64String(totalImage);
            }
        }
    }
}
