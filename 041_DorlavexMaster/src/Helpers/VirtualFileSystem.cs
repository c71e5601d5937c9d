using CSharpFunctionalExtensions;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.RegularExpressions;

namespace Dorlavex.Master.Helpers
{
    /// <summary>
    /// Resolves wildcard paths against a tree of virtual directories and files; '*' matches any run
    /// of characters within one path segment.
    /// </summary>
    public class VirtualFileSystem
    {
        private IVirtualDirectory Root { get; }

        public VirtualFileSystem(IVirtualDirectory root)
        {
            Root = root;
        }

        public IEnumerable<IVirtualDirectory> QueryDirectories(string query)
        {
            return Query(query, Root, dir => dir.GetDirectories(), d => d.Name);
        }

        public IEnumerable<IVirtualFile> QueryFiles(string query)
        {
            return Query(query, Root, dir => dir.GetFiles(), f => f.Name);
        }

        /// <summary>
        /// Returns null (no value) when the query matches zero files or more than one.
        /// </summary>
        public Maybe<IVirtualFile> QueryFile(string query)
        {
            var found = QueryFiles(query).ToList();
            if (found.Count == 1)
            {
                return found.Single().AsMaybe();
            }

            return null;
        }

        public Maybe<IVirtualDirectory> QueryDirectory(string query)
        {
            var found = QueryDirectories(query).ToList();
            if (found.Count == 1)
            {
                return found.Single().AsMaybe();
            }

            return null;
        }

        /// <summary>
        /// Matches the first segment against children of root, then recurses into each matching
        /// directory with the remaining segments.
        /// </summary>
        private IEnumerable<T> Query<T>(string query, IVirtualDirectory root, System.Func<IVirtualDirectory, IEnumerable<T>> selectChildren, System.Func<T, string> selectName)
        {
            // split query text by file seprator
            var split = query.Split(Root.PathSeparator[0]);

            // the first element should be the start directory name
            var folder = split[0];

            // the rest of the path structure is the rest of the previous query
            var rest = string.Join(Root.PathSeparator, split.Skip(1));

            // build regex string from folder name
            var regex = "^" + string.Join(".*", folder.Split('*').Select(Regex.Escape)) + "$";

            // since the first element is end of path use root's files if its a file query i.e. *.dll
            if (folder == string.Empty && root is T file)
            {
                return new List<T> { file };
            }

            // if its the last path in the query then we should list out the files/directories in the root
            if (split.Length == 1)
            {
                // Names are compared without a trailing separator, so directory names ending in
                // one still match.
                return selectChildren(root).Where(child => Regex.IsMatch(selectName(child).TrimEnd(Root.PathSeparator[0]), regex));
            }

            // multiple paths in the query therefore we should find the directories that match and run another query
            return root.GetDirectories()
                .Where(dir => Regex.IsMatch(dir.Name.TrimEnd(Root.PathSeparator[0]), regex))
                .SelectMany(dir => Query(rest, dir, selectChildren, selectName));
        }
    }
}
