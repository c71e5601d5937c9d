/*
 * Wraps a CSV reader so every value is normalized according to the user-defined type of its
 * column. GetValue reads the raw cell, looks up the ColumnMapping at the same ordinal, and, if
 * that mapping has a type, asks the factory for the matching normalizer and returns its result.
 */
using System.Collections.Generic;
using System.Data;
using Dorlavex.Sync.CrossRuntime.Normalizers;
using Dorlavex.Sync.Server.Item.Columns;

namespace Dorlavex.Sync.Processing.Item.ProcessItemCommand
{
    public class NormalizedCsvDataReaderDecorator : CsvDataReaderDecorator
    {
        public NormalizedCsvDataReaderDecorator(
            IDataReader dataReader,
            IReadOnlyList<ColumnMapping> columns,
            IDataNormalizerFactory dataNormalizerFactory
        )
            : base(dataReader)
        {
            DataNormalizerFactory = dataNormalizerFactory;
            // Must be ordered like the reader's columns: GetValue indexes it by ordinal, so fewer
            // mappings than columns throws an index exception.
            ColumnMappings = columns;
        }

        private IReadOnlyList<ColumnMapping> ColumnMappings { get; }
        private IDataNormalizerFactory DataNormalizerFactory { get; }

        public override bool IsDBNull(int i)
        {
            // Null checks are not supported; callers get nulls through GetValue instead.
            throw new System.NotSupportedException(NOT_SUPPORTED_MESSAGE);
        }

        public override object GetValue(int i)
        {
            var rawValue = GetDecorateeValue(i);

            var type = ColumnMappings[i].UserDefinedType;

            // A column with no (or an empty) user-defined type is returned unchanged.
            if (string.IsNullOrEmpty(type))
                return rawValue;

            var normalizer = DataNormalizerFactory.GetNormalizerForDataType(type);
            // The cast requires the raw cell to be a string or null; any other type throws
            // InvalidCastException.
            return normalizer.Normalize((string) rawValue, type);
        }
    }
}
