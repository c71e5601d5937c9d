/*
 * Takes an input stream and returns a sanitised stream in its place.
 */
using System.IO;

namespace Dorlavex.Master.Contexts.SyncSource.Storage;

public interface ISyncConfigFileSanitiser
{
    Stream Sanitise(Stream inputStream);
}
