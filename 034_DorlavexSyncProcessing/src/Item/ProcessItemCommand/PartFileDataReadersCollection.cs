/*
 * Turns an item's stored part files into a lazy sequence of data readers for bulk loading, one per
 * part in the order PartsToLoad yields them. Each part stream comes from the parts provider for
 * the given version and is parsed as pipe-delimited CSV, and only part index 0 is read with a
 * header row. When any contract column matches an entity column with a user-defined type, values
 * pass through a normalizing decorator and then a type-aware one that uses merged types. Otherwise
 * only the type-aware decorator with the contract types is applied.
 */
using CsvHelper;
using CsvHelper.Configuration;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Abstractions;
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.Sync.CrossRuntime.ColumnContract;
using Dorlavex.Sync.CrossRuntime.Normalizers;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.Server.Item.Columns;
using Shared.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace Dorlavex.Sync.Processing.Item.ProcessItemCommand
{
    /// <summary>
    /// Returns an ordered collection of CSV file data readers for an item part files, ready for pushing to SQL.
    ///
    /// Decorates each enumerator item, returning a type-aware DataReader, ready for loading to SQL as CSV.
    /// </summary>
    internal class PartFileDataReadersCollection : IEnumerable<IDataReader>
    {
        public PartFileDataReadersCollection(
                IItemEntity itemEntity,
                IEnumerable<ItemPartMetadata> partsToLoad,
                IReadOnlyList<IColumnContract> columnDefinitions,
                IItemProcessingPartsProvider itemProcessingPartsProvider,
                IDataNormalizerFactory dataNormalizerFactory,
                long? version)
        {
            ItemEntity = itemEntity;
            PartsToLoad = partsToLoad;
            ColumnDefinitions = columnDefinitions;
            ItemProcessingPartsProvider = itemProcessingPartsProvider;
            DataNormalizerFactory = dataNormalizerFactory;
            Version = version;
        }

        private IItemEntity ItemEntity { get; }

        private IEnumerable<ItemPartMetadata> PartsToLoad { get; }

        private IReadOnlyList<IColumnContract> ColumnDefinitions { get; }

        private IDataNormalizerFactory DataNormalizerFactory { get; }

        /// <summary>
        /// Guards the one-time build of both lists below and is set only after both are filled, so
        /// the two lists are built together and reused for every part.
        /// </summary>
        private bool _haveConstructedColumnDefinitions;
        private List<ColumnMapping> _userDefinedTypeColumnDefinitions;
        private List<IColumnContract> _mergedColumnDefinitions;

        private List<ColumnMapping> UserDefinedTypeColumnDefinitions
        {
            get
            {
                if (!_haveConstructedColumnDefinitions)
                {
                    ConstructColumnDefinitions();
                }
                return _userDefinedTypeColumnDefinitions;
            }
        }

        private List<IColumnContract> MergedColumnDefinitions
        {
            get
            {
                if (!_haveConstructedColumnDefinitions)
                {
                    ConstructColumnDefinitions();
                }
                return _mergedColumnDefinitions;
            }
        }

        /// <summary>
        /// Recomputed on every access, which is once per part reader. It is true when any contract
        /// column has a case-insensitive name match with an entity column whose UserDefinedType is
        /// non-empty; unmatched columns yield null and count as false.
        /// </summary>
        private bool HasUserDefinedTypes => ColumnDefinitions
            .Select(columnDefinition => ItemEntity.Columns.FirstOrDefault(col => col.Name.CaseInsensitiveEquals(columnDefinition.Name)))
            .Any(entityColumn => !string.IsNullOrEmpty(entityColumn?.UserDefinedType));

        private IItemProcessingPartsProvider ItemProcessingPartsProvider { get; }

        private long? Version { get; }

        /// <summary>
        /// Readers are built lazily, one per MoveNext, so a part's stream is opened only when the
        /// consumer reaches it; enumerating twice opens every part again.
        /// </summary>
        public IEnumerator<IDataReader> GetEnumerator()
        {
            foreach (ItemPartMetadata partMetadata in PartsToLoad)
            {
                yield return ConstructCsvDataReader(partMetadata);
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private IDataReader ConstructCsvDataReader(ItemPartMetadata partMetadata)
        {
            // The CsvReader wraps a StreamReader over the part stream; on success it is not
            // disposed here but travels inside the returned reader chain.
            var csvReader = new CsvReader(new StreamReader(ItemProcessingPartsProvider.GetPart(ItemEntity, Version, partMetadata.Index)), false);
            // Only the first part carries a header: for parts 0, 1 and 2, parts 1 and 2 are read
            // as headerless rows.
            Configure(csvReader, partMetadata.Index == 0);

            try
            {
                IDataReader csvDataReader = new CsvDataReader(csvReader);
                if (HasUserDefinedTypes)
                {
                    // Normalization wraps the raw CSV reader first, so the outer type-aware
                    // decorator applies its blank-value defaults to already normalized values,
                    // judged by the merged types.
                    csvDataReader = new NormalizedCsvDataReaderDecorator(csvDataReader, UserDefinedTypeColumnDefinitions, DataNormalizerFactory);
                    return new TypeAwareCsvDataReaderDecorator(csvDataReader, MergedColumnDefinitions);
                }

                return new TypeAwareCsvDataReaderDecorator(csvDataReader, ColumnDefinitions);
            }
            catch (Exception)
            {
                // If building the decorators throws, the reader and its stream are released before
                // rethrowing, because no caller would ever receive them.
                csvReader.Dispose();
                throw;
            }
        }

        private void Configure(CsvReader csvReader, bool isReadingFirstPart)
        {
            csvReader.Configuration.Delimiter = "|";
            csvReader.Configuration.Quote = '"';
            // Setting this to null stops CsvHelper from throwing when a row has fewer fields than
            // expected.
            csvReader.Configuration.MissingFieldFound = null; // Work-around for CSVHelper bug https://github.com/JoshClose/CsvHelper/issues/1724.
            csvReader.Configuration.HasHeaderRecord = isReadingFirstPart;
        }

        private void ConstructColumnDefinitions()
        {
            // Both lists follow the contract column order. The first maps each name to its
            // UserDefinedType for the normalizer; the second holds contracts typed by the
            // user-defined type when one is present.
            _userDefinedTypeColumnDefinitions = new List<ColumnMapping>();
            _mergedColumnDefinitions = new List<IColumnContract>();
            foreach (var columnDefinition in ColumnDefinitions)
            {
                var entityColumn = ItemEntity.Columns.FirstOrDefault(col => col.Name.CaseInsensitiveEquals(columnDefinition.Name));
                _userDefinedTypeColumnDefinitions.Add(new ColumnMapping { Name = columnDefinition.Name, UserDefinedType = entityColumn?.UserDefinedType });
                // Example: contract column 'Amount' of type 'N' that matches an entity column with
                // UserDefinedType 'M' becomes type 'M'; with no match or an empty UserDefinedType,
                // 'N' is kept.
                _mergedColumnDefinitions.Add(new ColumnDto { Name = columnDefinition.Name, Type = string.IsNullOrEmpty(entityColumn?.UserDefinedType) ? columnDefinition.Type : entityColumn.UserDefinedType });
            }

            _haveConstructedColumnDefinitions = true;
        }
    }
}
