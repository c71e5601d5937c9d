using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Shared.Units;

namespace Shared.Sql
{
    /// <summary>
    /// One file of CREATE DATABASE ... ON / LOG ON: its logical name, path and optional size and
    /// maximum size. Immutable; each With method returns a copy with one setting changed.
    /// </summary>
    public class Filespec
    {
        public Filespec(Identifier name, string fileName)
        {
            Name = name;
            FileName = fileName;
        }

        private Filespec(Identifier name, string fileName, Maybe<InformationSize> size, Maybe<InformationSize> maxSize)
            : this(name, fileName)
        {
            Size = size;
            MaxSize = maxSize;
        }

        public Identifier Name { get; }
        public string FileName { get; }
        public Maybe<InformationSize> Size { get; } = Maybe<InformationSize>.None;
        public Maybe<InformationSize> MaxSize { get; } = Maybe<InformationSize>.None;

        public Filespec WithSize(InformationSize size) => new Filespec(Name, FileName, size, MaxSize);

        public Filespec WithMaxSize(InformationSize maxSize) => new Filespec(Name, FileName, Size, maxSize);

        /// <summary>
        /// E.g. "(NAME = [db_DATA], FILENAME = N'D:\Data\db.mdf', MAXSIZE = 100GB)"; unset sizes are left out.
        /// </summary>
        public string SQL
        {
            get
            {
                var parts = new List<string>
                {
                    $"NAME = {Name}",
                    "FILENAME = N'" + FileName?.Replace("'", "''") + "'",
                };
                if (Size.HasValue) parts.Add("SIZE = " + SizeSql(Size.Value));
                if (MaxSize.HasValue) parts.Add("MAXSIZE = " + SizeSql(MaxSize.Value));
                return "(" + string.Join(", ", parts) + ")";
            }
        }

        public override string ToString() => SQL;

        /// <summary>
        /// In the largest of TB, GB, MB and KB that holds the size exactly; SQL Server takes no smaller unit,
        /// so a part KB is rounded up.
        /// </summary>
        private static string SizeSql(InformationSize size)
        {
            var terabyte = InformationSize.BytesPerGigabyte * 1024L;
            if (size.Bytes != 0 && size.Bytes % terabyte == 0) return size.Bytes / terabyte + "TB";
            if (size.Bytes != 0 && size.Bytes % InformationSize.BytesPerGigabyte == 0) return size.InGigabytes + "GB";
            if (size.Bytes != 0 && size.Bytes % InformationSize.BytesPerMegabyte == 0) return size.InMegabytes + "MB";
            return (size.Bytes + InformationSize.BytesPerKilobyte - 1) / InformationSize.BytesPerKilobyte + "KB";
        }
    }
}
