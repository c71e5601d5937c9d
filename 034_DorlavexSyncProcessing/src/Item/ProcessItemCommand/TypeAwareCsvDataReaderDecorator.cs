/*
 * Wraps a CSV data reader and replaces blank field values with type-based defaults, taking the
 * type of column i from Columns[i]. Boolean, date and number columns get fixed default strings.
 * Guid columns become a parsed Guid or DBNull, and all other columns pass through unchanged.
 */
using Dorlavex.Sync.CrossRuntime.ColumnContract;
using System;
using System.Collections.Generic;
using System.Data;

namespace Dorlavex.Sync.Processing.Item.ProcessItemCommand
{
    public class TypeAwareCsvDataReaderDecorator : CsvDataReaderDecorator
    {
        public TypeAwareCsvDataReaderDecorator(IDataReader csvDataReader, IReadOnlyList<IColumnContract> columns) : base(csvDataReader)
        {
            Columns = columns;
        }

        private IReadOnlyList<IColumnContract> Columns { get; }

        /// <summary>
        /// True only for a Guid column whose value is blank; every other column reports false even
        /// when blank, because GetValue supplies a default instead.
        /// </summary>
        public override bool IsDBNull(int i)
        {
            return GetProcessingType(i) == ProcessingType.Guid && GetValue(i) == DBNull.Value;
        }

        private static string BooleanStringOrDefault(object value)
        {
            // Each helper casts the raw value to string, so a non-string value throws
            // InvalidCastException, while null counts as blank.
            string inValue = (string)value;
            if (string.IsNullOrWhiteSpace(inValue))
            {
                return "FALSE";
            }

            return inValue;
        }

        private static string DateStringOrDefault(object value)
        {
            string inValue = (string)value;
            if (string.IsNullOrWhiteSpace(inValue))
            {
                return "1900-01-01 00:00:00";
            }

            return inValue;
        }

        private static object ConvertToGuidOrDefault(object value)
        {
            string inValue = (string)value;
            if (string.IsNullOrWhiteSpace(inValue))
            {
                return DBNull.Value;
            }

            // Guid.Parse throws FormatException for non-blank text that is not a valid Guid.
            return Guid.Parse(inValue);
        }

        private static string NumberStringOrDefault(object value)
        {
            string inValue = (string)value;
            if (string.IsNullOrWhiteSpace(inValue))
            {
                return "0";
            }

            return inValue;
        }

        private ProcessingType GetProcessingType(int i)
        {
            // Columns are matched by ordinal, so Columns must list the contracts in the same order
            // as the CSV fields.
            string columnType = Columns[i].Type;
            // The exact, case-sensitive 'UI' is checked before the first-letter rules; for
            // example, 'ui' falls through to 'U' and gets no processing.
            if (columnType == "UI")
            {
                return ProcessingType.Guid;
            }
            // Only the first character decides, compared case-insensitively: 'f', 'M' or 'n' all
            // map to Number. An empty type string has no first character, so indexing it throws.
            switch (columnType.ToUpperInvariant()[0])
            {
                case 'B':
                    return ProcessingType.Boolean;
                case 'F':
                // Fall through and treat same as Number:
                case 'M':
                case 'N':
                    return ProcessingType.Number;
                case 'D':
                    return ProcessingType.DateTime;
                default:
                    return ProcessingType.None;
            }
        }

        public override object GetValue(int i)
        {
            return ProcessValue(i, GetDecorateeValue(i));
        }

        private object ProcessValue(int i, object value)
        {
            switch (GetProcessingType(i))
            {
                case ProcessingType.Boolean:
                    return BooleanStringOrDefault(value);
                case ProcessingType.DateTime:
                    return DateStringOrDefault(value);
                case ProcessingType.Guid:
                    return ConvertToGuidOrDefault(value);
                case ProcessingType.Number:
                    return NumberStringOrDefault(value);
                default:
                    return value;
            }
        }
    }
}
