using System.IO;

namespace Dorlavex.Master.AWS.S3;

/// <summary>
/// Facade on top of the needed stuff from Amazon.S3, to make it easier to use in C# and Autofac.
/// </summary>
public interface IS3Facade
{
    /// <summary>
    /// Gets an object stream for a particular object in S3.
    /// </summary>
    /// <param name="bucketName">Name of the bucket.</param>
    /// <param name="key">The object in the bucket.</param>
    /// <returns>
    /// Stream
    /// </returns>
    public Stream GetObjectStream(string bucketName, string key);
}
