namespace Dorlavex.Master.Helpers
{
    /// <summary>
    /// Interface that provides a virtual representation of a file.
    /// </summary>
    public interface IVirtualFile
    {
        /// <summary>
        /// Gets the file's name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the file's size in bytes.
        /// </summary>
        long Size { get; }

        /// <summary>
        /// Gets the virtual file's full name.
        /// </summary>
        /// <returns>Returns the full path with the name included of the virtual file.</returns>
        string GetFullName();
    }
}
