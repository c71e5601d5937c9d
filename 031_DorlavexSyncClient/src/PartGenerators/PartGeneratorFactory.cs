/*
 * Builds the part generator that matches a tabular data item's concrete type and passes each one
 * the factory's logger, parameters provider and event bus. File and sheet items also get an
 * invalid-values log path in the data source's logs folder, and sheets get the data source's
 * number-column handling. ODBC query items get a HandShakeRetryableQueryDataReaderWrapper, a
 * column alignment over that same reader, and the server item ID.
 */
using Shared;
using Shared.Extensions;
using Shared.Logging.Logger;
using System;
using System.IO;
using Shared.EventBus;
using Dorlavex.Sync.Client.ParametersProvider;
using Dorlavex.Sync.Client.DataItems.DBExtraction;

namespace Dorlavex.Sync.Client.PartGenerators
{
    public class PartGeneratorFactory
    {
        public PartGeneratorFactory(
            IDataSource dataSource,
            IParametersProvider parametersProvider,
            IHwmValueProvider hwmValueProvider,
            ILogger logger,
            IInvalidValuesLogFileStreamWriterProvider invalidValuesLogFileStreamWriterProvider,
            IEventBus eventBus)
        {
            DataSource = dataSource;
            Logger = logger;
            ParametersProvider = parametersProvider;
            HwmValueProvider = hwmValueProvider;
            InvalidValuesLogFileStreamWriterProvider = invalidValuesLogFileStreamWriterProvider;
            EventBus = eventBus;
        }
        
        private ILogger Logger { get; }
        private IDataSource DataSource { get; }
        private IParametersProvider ParametersProvider { get; }
        private IHwmValueProvider HwmValueProvider { get; }
        private IInvalidValuesLogFileStreamWriterProvider InvalidValuesLogFileStreamWriterProvider { get; }
        private IEventBus EventBus { get; }

        public IPartGenerator CreateFor(TabularDataItem dataItem, int serverItemID)
        {
            // Dispatch is on the runtime type; a null item matches no type pattern and reaches the
            // default case.
            switch (dataItem)
            {
                case FileDataItem fileDataItem:
                    return CreateFor(fileDataItem, GetInvalidLogFilePath(dataItem));
                case ODBCQueryDataItem odbcQueryDataItem:
                    // The server item ID is used only on the ODBC path, where the generator passes
                    // it to the Hwm update.
                    return CreateFor(odbcQueryDataItem, serverItemID);
                case SheetDataItem sheetDataItem:
                    return CreateFor(sheetDataItem, GetInvalidLogFilePath(dataItem), DataSource.SpreadsheetNumberColumnHandling);
                default:
                    // Any TabularDataItem subtype not listed above ends here, so adding a new item
                    // type requires a new case.
                    throw new Exception("Unexpected data item type.");
            }
        }

        private IPartGenerator CreateFor(FileDataItem fileDataItem, string invalidLogFilePath)
        {
            return new FileDataItemPartGenerator(fileDataItem, Logger, ParametersProvider, invalidLogFilePath, InvalidValuesLogFileStreamWriterProvider, EventBus);
        }

        private IPartGenerator CreateFor(SheetDataItem sheetDataItem, string invalidLogFilePath, SpreadsheetNumberColumnHandling spreadsheetNumberColumnHandling)
        {
            return new SheetDataItemPartGenerator(sheetDataItem, Logger, ParametersProvider, invalidLogFilePath, spreadsheetNumberColumnHandling, InvalidValuesLogFileStreamWriterProvider, EventBus);
        }

        private IPartGenerator CreateFor(ODBCQueryDataItem odbcQueryDataItem, int itemID)
        {
            // The alignment and the generator share this one reader instance, and the generator's
            // Dispose releases it.
            var dataReaderWrapper = new HandShakeRetryableQueryDataReaderWrapper(odbcQueryDataItem, ParametersProvider, Logger);
            var columnsAlignment = new ColumnsAlignment(odbcQueryDataItem, dataReaderWrapper, ParametersProvider, Logger);
            return new ODBCQueryDataItemPartGenerator(odbcQueryDataItem, dataReaderWrapper, HwmValueProvider, ParametersProvider, columnsAlignment, itemID, EventBus);
        }

        private string GetInvalidLogFilePath(TabularDataItem dataItem)
        {
            // The output name is expanded through ParametersProvider before invalid file name
            // characters are handled, so placeholders in it resolve to their values.
            var logFileName = $"InvalidValues_{dataItem.GetOutputName(ParametersProvider).WithoutInvalidFileNameChars()}.txt";
            return Path.Combine(DataSource.LogsDirectory, logFileName);
        }
    }
}
