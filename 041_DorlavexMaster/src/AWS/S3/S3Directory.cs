/*
 * Builds an in-memory directory tree from a flat list of S3 object keys and sizes, turning
 * "/"-separated key prefixes into nested S3Directory nodes and keys without a separator into
 * S3File nodes. The public constructor makes the unnamed root. Each node strips its own prefix
 * from the keys it hands to its children, so stored names are relative and GetFullName rebuilds
 * the full key by walking up the parents.
 */
using Amazon.S3.Model;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.AWS.S3
{
    public class S3Directory : AbstractVirtualDirectory
    {
        private struct S3Entry
        {
            public string Key { get; set; }
            public long Size { get; set; }
        }

        private Maybe<IVirtualDirectory> Parent { get; }
        private List<IVirtualFile> Files { get; set; }
        private List<IVirtualDirectory> Directories { get; set; }

        public override string Name { get; }
        public override string PathSeparator => "/";

        public S3Directory(IEnumerable<S3Object> objects)
        {
            Name = "";
            Parent = Maybe<IVirtualDirectory>.None;
            BuildDirectoryTreeRecursively(objects.Select(obj => new S3Entry { Key = obj.Key, Size = obj.Size }).ToList());
        }

        public override IEnumerable<IVirtualDirectory> GetDirectories()
        {
            return Directories;
        }

        public override IEnumerable<IVirtualFile> GetFiles()
        {
            return Files;
        }

        public override string GetFullName()
        {
            return Parent.Map(p => p.GetFullName()).GetValueOrDefault("") + Name;
        }

        private S3Directory(Maybe<IVirtualDirectory> parent, string name, IEnumerable<S3Entry> entries)
        {
            Name = name;
            Parent = parent;

            BuildDirectoryTreeRecursively(entries.ToList());
        }

        private void BuildDirectoryTreeRecursively(List<S3Entry> entries)
        {
            // Only zero-size keys ending in "/" create subdirectories, and a key such as "a/b/"
            // creates "a/" at this level even if no "a/" key exists.
            var directoryEntries = entries.Where(entry => entry.Key.EndsWith(PathSeparator) && entry.Size == 0).ToList();

            Directories = new List<IVirtualDirectory>();
            foreach (var d in directoryEntries.Select(d => (d.Key.Split(PathSeparator.ToCharArray()), d.Size)))
            {
                var topLevel = d.Item1[0] + PathSeparator;
                // Skips a key whose joined segments equal this node's Name, and skips a top-level
                // folder already added, so "a/" and "a/b/" together yield one "a/" child.
                if (string.Join(PathSeparator, d.Item1) == Name || Directories.Any(dir => dir.Name == topLevel)) continue;

                // For example, at the root with keys "a/", "a/b.txt" and "c.txt", topLevel "a/"
                // gives the child only "b.txt", because the key "a/" itself is excluded and the
                // prefix is removed from the rest.
                var sameLevelEntries = entries
                    .Where(entry => entry.Key.StartsWith(topLevel) && entry.Key != topLevel)
                    .Select(entry => new S3Entry { Key = entry.Key.Remove(0, topLevel.Length), Size = entry.Size });
                Directories.Add(new S3Directory(this, topLevel, sameLevelEntries));
            }

            // Only keys with no separator left are files of this node; deeper keys belong to the
            // child directories.
            var fileEntries = entries.Where(obj => !obj.Key.Contains(PathSeparator));
            Files = fileEntries.Select(entry => (IVirtualFile)new S3File(this, entry.Key, entry.Size)).ToList();
        }
    }
}
