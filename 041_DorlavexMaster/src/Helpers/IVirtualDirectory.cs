using System.Collections.Generic;
using CSharpFunctionalExtensions;

namespace Dorlavex.Master.Helpers
{
    /// <summary>
    /// A virtual representation of a directory. Allows for retreiving virtual directories from a file based directory or other providers such as databases, network
    /// resources, etc.
    /// </summary>
    public interface IVirtualDirectory
    {
        /// <summary>
        /// Gets the name of this virtual directory.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the path separator used in names.
        /// </summary>
        string PathSeparator { get; }

        /// <summary>
        /// Gets the virtual directory's full name.
        /// </summary>
        /// <returns>Returns the full path with the name included of the virtual directory.</returns>
        string GetFullName();

        /// <summary>
        /// Checks to see if the virtual file exists within this virtual directory. The current directory may not be the one that exists within the 
        /// virtual directory, so names relative to this virtual directory are used
        /// </summary>
        /// <param name="name">The virtual name of the file relative to this virtual directory.</param>
        /// <returns>True if the file exists within this virtual directory.</returns>
        bool FileExists(string name);

        /// <summary>
        /// Checks to see if the virtual sub-directory exists within this virtual directory. The current directory may not be the one that exists within the 
        /// virtual directory, so names relative to this virtual directory are used
        /// </summary>
        /// <param name="name">The virtual name of the directory relative to this virtual directory.</param>
        /// <returns>True if the directory exists within this virtual directory.</returns>
        bool DirectoryExists(string name);

        /// <summary>
        /// Attempts to retrieve a virtual sub-directory based on a name relative to this directory.
        /// </summary>
        /// <param name="name">The virtual directory name relative to this virtual directory.</param>
        /// <returns>An instance of the virtual directory interface or null if it is not found.</returns>
        Maybe<IVirtualDirectory> GetDirectory(string name);

        /// <summary>
        /// Gets the sub-directories within this virtual directory.
        /// </summary>
        /// <returns>An enumerable collection of virtual directories.</returns>
        IEnumerable<IVirtualDirectory> GetDirectories();

        /// <summary>
        /// Attempts to retrieve a virtual file based on a name relative to this directory.
        /// </summary>
        /// <param name="name">The virtual directory name relative to this virtual directory.</param>
        /// <returns>An instance of the <see cref="IVirtualFile" /> interface or null if it is not found.</returns>
        Maybe<IVirtualFile> GetFile(string name);

        /// <summary>
        /// Gets all files within this virtual directory.
        /// </summary>
        /// <returns>Returns an enumerable collection of <see cref="IVirtualFile" />.</returns>
        IEnumerable<IVirtualFile> GetFiles();
    }
}
