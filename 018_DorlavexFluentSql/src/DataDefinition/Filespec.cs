/*
 * Describes one database file for the ON and LOG ON clauses and renders it as a parenthesised,
 * comma-separated option list. Instances are immutable: each With method returns a copy with one
 * optional setting replaced. SQL includes only the settings that are present.
 */
using CSharpFunctionalExtensions;

using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Units;

using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.FluentSql.DataDefinition
{
    public class Filespec
    {
        public Identifier Name { get; }
        public string FileName { get; }

        public Maybe<InformationSize> Size { get; } = Maybe<InformationSize>.None;
        public Maybe<IMaxSize> MaxSize { get; } = Maybe<IMaxSize>.None;
        public Maybe<IGrowthIncrement> GrowthIncrement { get; } = Maybe<IGrowthIncrement>.None;

        public Filespec(Identifier name, string fileName)
        {
            Name = name;
            FileName = fileName;
        }

        /// <summary>
        /// Chains to the public constructor for the name and file name, then replaces the three
        /// optional settings whose initialisers start as None.
        /// </summary>
        private Filespec(Identifier name, string fileName, Maybe<InformationSize> size, Maybe<IMaxSize> maxSize, Maybe<IGrowthIncrement> growthIncrement)
            : this(name, fileName)
        {
            Size = size;
            MaxSize = maxSize;
            GrowthIncrement = growthIncrement;
        }

        public Filespec WithSize(InformationSize size) => new Filespec(Name, FileName, size, MaxSize, GrowthIncrement);

        public Filespec WithMaxSize(IMaxSize maxSize) => new Filespec(Name, FileName, Size, Maybe.From(maxSize), GrowthIncrement);

        public Filespec WithGrowthIncrement(IGrowthIncrement growthIncrement) => new Filespec(Name, FileName, Size, MaxSize, Maybe.From(growthIncrement));

        public string SQL
        {
            get
            {
                // Example: a name, a file name and a size give (NAME = ..., FILENAME = N'...',
                // SIZE = ...). MAXSIZE and FILEGROWTH follow in that order when set. Single quotes
                // in the file name are doubled, so O'Brien.mdf becomes N'O''Brien.mdf', and a null
                // file name yields N''.
                var choices = new List<Maybe<string>> 
                {
                    $"NAME = {Name}",
                    "FILENAME = N'" + FileName?.Replace("'", "''") + "'",
                    Size.Map(value => $"SIZE = {value.SQL}"),
                    MaxSize.Map(value => $"MAXSIZE = {value.SQL}"),
                    GrowthIncrement.Map(value => $"FILEGROWTH = {value.SQL}")
                };
                IEnumerable<string> parts;
                parts = choices.Choose();
                return "(" + string.Join(", ", parts) + ")";
            }
        }
    }
}
