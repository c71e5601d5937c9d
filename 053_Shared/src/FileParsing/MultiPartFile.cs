using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Shared.FileParsing
{
    /// <summary>
    /// A file written in numbered parts beside each other: "Orders.0.csv", "Orders.1.csv", ...
    /// Given the first part, lists the parts in order, up to the first number with no file. A path
    /// with no part number is a file of one part, numbered 0.
    /// </summary>
    public class MultiPartFile : IEnumerable<MultiPartFile.Part>
    {
        private static readonly Regex NumberedName = new Regex(@"^(?<name>.*)\.(?<number>\d+)$");

        private readonly string firstPartPath;

        public MultiPartFile(string firstPartPath)
        {
            this.firstPartPath = firstPartPath;
        }

        /// <summary>One part: its number (from 0) and where it is.</summary>
        public class Part
        {
            public Part(int number, string path)
            {
                Number = number;
                Path = path;
            }

            public int Number { get; }

            public string Path { get; }

            public StreamReader CreateStreamReader() => new StreamReader(Path);
        }

        public IEnumerator<Part> GetEnumerator()
        {
            var directory = Path.GetDirectoryName(firstPartPath) ?? "";
            var extension = Path.GetExtension(firstPartPath);
            var match = NumberedName.Match(Path.GetFileNameWithoutExtension(firstPartPath));
            if (!match.Success)
            {
                yield return new Part(0, firstPartPath);
                yield break;
            }

            var name = match.Groups["name"].Value;
            var first = int.Parse(match.Groups["number"].Value);
            for (var number = first; ; number++)
            {
                var path = number == first ? firstPartPath : Path.Combine(directory, $"{name}.{number}{extension}");
                if (!File.Exists(path))
                    yield break;
                yield return new Part(number, path);
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
