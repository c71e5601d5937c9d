/*
 * Builds SQL fragments for one column conversion described by an ISpecs. Select gives either the
 * converted fragment or the raw source expression, aliased to the target alias. Filter gives a
 * null check on that alias, but only when the conversion applies.
 */
using Dorlavex.Master.Helpers.DatabaseBuild.DataItem;
using System;

namespace Dorlavex.Master.Models.Project
{
    public class Conversion
    {
        public Conversion(ISpecs specs, ConversionType type, Func<string, string> replaceDatabaseNames, bool shouldApply = true)
        {
            // Specs is required because Filter and Select both read it, so a null specs throws
            // here rather than later.
            Specs = specs ?? throw new ArgumentNullException(nameof(specs));
            Type = type;
            ReplaceDatabaseNames = replaceDatabaseNames;
            // IsConverted just mirrors shouldApply, which defaults to true.
            IsConverted = shouldApply;
        }

        public ISpecs Specs { get; }
        public ConversionType Type { get; }
        private Func<string, string> ReplaceDatabaseNames { get; }
        public bool IsConverted { get; }

        public string Filter
        {
            get
            {
                if (!IsConverted) return null;

                // For a TargetAlias of Amount this returns " Amount is null ", with a space on
                // each side.
                return $" {Specs.TargetAlias} is null ";
            }
        }

        public string Select
        {
            get
            {
                var replaceWith = IsConverted ? Specs.GenerateConversionFragment() : Specs.SourceExpression;
                // ReplaceDatabaseNames is called only when the source is a transformed column, on
                // whichever expression was picked above.
                var transformSourceExpression = Specs.SourceIsTransformedColumn ? ReplaceDatabaseNames(replaceWith) : replaceWith;
                return $"{transformSourceExpression} as {Specs.TargetAlias}";
            }
        }

        public enum ConversionType
        {
            Undefined,
            Date,
            Property,
            Measure,
            Dimension,
            Filter
        }

        public static class TargetDataTypes
        {
            public const string BIT = "bit";
            public const string FLOAT = "float";
            public const string NVARCHAR = "nvarchar";
            public const string DATE = "date";
        }

        public const int DEFAULT_DATE_FORMAT_CODE = 103;
    }
}
