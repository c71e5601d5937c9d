/*
 * Implements the by-name lookups shared by virtual directories; subclasses supply the name,
 * separator, full name and child listings, and each check or fetch rescans those listings on every
 * call.
 */
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;

namespace Dorlavex.Master.Helpers;

public abstract class AbstractVirtualDirectory : IVirtualDirectory
{
    public abstract string Name { get; }
    public abstract string PathSeparator { get; }

    public bool FileExists(string name)
    {
        return GetFiles().Any(f => f.Name == name);
    }

    public bool DirectoryExists(string name)
    {
        return GetDirectories().Any(d => d.Name == name);
    }

    public Maybe<IVirtualDirectory> GetDirectory(string name)
    {
        // SingleOrDefault throws when two children share a name, and a name that matches nothing
        // becomes an empty Maybe.
        return Maybe.From(GetDirectories().SingleOrDefault(d => d.Name == name));
    }

    public Maybe<IVirtualFile> GetFile(string name)
    {
        return Maybe.From(GetFiles().SingleOrDefault(f => f.Name == name));
    }

    public abstract IEnumerable<IVirtualDirectory> GetDirectories();
    public abstract IEnumerable<IVirtualFile> GetFiles();

    public override string ToString()
    {
        return Name;
    }

    public abstract string GetFullName();
}
