using System.IO;

namespace Dorlavex
{
    /// <summary>
    /// Opens the writers that part generators log invalid cell values to.
    /// </summary>
    public interface IInvalidValuesLogFileStreamWriterProvider
    {
        StreamWriter NewStreamWriter(string path);
    }
}
