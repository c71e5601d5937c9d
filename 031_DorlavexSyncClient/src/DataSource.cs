/*
 * Holds the settings of one sync file (its data items, parameters, iterations, service login and
 * options) and is written to and read from XML, with DataItemTypes naming the DataItem subclasses
 * the serializer may meet. Every output folder is derived from FilePath, so the folder properties
 * need a path to be set first. The move, add, remove and replace methods edit the top-level lists
 * in place, while GetAllTabularDataItems and UpdateChildren also walk into the children of each
 * DataItemCollection. The spreadsheet number handling is read from the machine registry on first
 * use, with Decimal as the fallback.
 */
namespace Dorlavex.Sync.Client
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.Serialization;
    using DataItems;
    using Microsoft.Win32;
    using ParametersProvider;
    using Dorlavex.Sync.CrossRuntime.WebApi;
    using Shared.Logging.Logger;
    using Shared.Security;

    public class DataSource : IDataSource, IWithParameters
    {
        public const string DefaultLogger = "SyncLog";
        /// <summary>
        /// Passed as the extra types to XmlSerializer both by ToXML and by
        /// DataSourceFileIO.LoadFromXmlFile, so a DataItem subclass that is not in this array can
        /// be neither written to nor read back from the DataItems list.
        /// </summary>
        internal static readonly System.Type[] DataItemTypes = new[]
        {
            typeof(DirectoryDataItem),
            typeof(FileDataItem),
            typeof(ODBCDataItem),
            typeof(ODBCQueryDataItem),
            typeof(ODBCTableDataItem),
            typeof(DorlavexDBDataItem),
            typeof(DorlavexDBTableDataItem),
            typeof(SheetDataItem),
            typeof(SpreadsheetDataItem)
        };
        /// <summary>
        /// Passed to every encrypt and decrypt of the service password, so text encrypted with one
        /// salt value only decrypts with that same value.
        /// </summary>
        private readonly string _salt = "REPLACE_WITH_SALT";
        private SpreadsheetNumberColumnHandling _spreadsheetNumberColumnHandling;

        /// <summary>
        /// Written as an attribute on the root element rather than as a child element.
        /// </summary>
        [XmlAttribute]
        public int Version = 1;

        public int RealTimeRecordLimit { get; set; } = 100;

        /// <summary>
        /// Marked XmlIgnore, so it is never stored in the file; UpdateChildren compares it against
        /// "SelectedOnly" and treats any other value the same way as "Batch".
        /// </summary>
        [XmlIgnore]
        public string RunMode { get; set; } = "Batch";

        [XmlIgnore]
        public string IterationsRunMode { get; set; } = "Batch";

        public DataSource()
        {
            DataItems = new List<DataItem>();
            Parameters = new List<Parameter>();
            Iterations = new List<Iteration>();
        }

        public int ClientLogsRetentionInDays { get; set; } = 30;

        /// <summary>
        /// Collects DatabaseProperties only from the top-level items that implement
        /// IHasDatabaseDetails, keeping list order and duplicates; items nested in collections are
        /// not searched.
        /// </summary>
        [XmlIgnore]
        public List<DatabaseProperties> AllDatabaseProperties
        {
            get
            {
                var result = new List<DatabaseProperties>();

                foreach (IHasDatabaseDetails i in from di in DataItems where di is IHasDatabaseDetails select (IHasDatabaseDetails)di)
                {
                    result.Add(i.DatabaseProperties);
                }

                return result;
            }
        }

        public List<DataItem> DataItems { get; set; }

        public string EncryptedServicePassword { get; set; }

        public string FilePath { get; set; }

        public bool IsRealTimeFeatureEnabled { get; set; }

        /// <summary>
        /// Path.Combine throws on a null path, so this and the other folder properties throw while
        /// FilePath is blank.
        /// </summary>
        public string LogsDirectory => Path.Combine(OutputDirectory, "Logs");

        public string Name { get; set; }

        public bool OnlySyncItemsBeingUsed { get; set; }

        /// <summary>
        /// Get-only, so XmlSerializer leaves it out of the file and it is worked out again on every
        /// read.
        /// </summary>
        public string OutputDirectory => GetOutputDirectory();

        [XmlIgnore]
        public string OutputDirectoryOverride { get; set; }

        public List<Parameter> Parameters { get; set; }

        public List<Iteration> Iterations { get; set; }

        /// <summary>
        /// Only the encrypted form is saved; reading decrypts EncryptedServicePassword on each
        /// access and writing replaces it with a fresh encryption.
        /// </summary>
        [XmlIgnore]
        public string ServicePassword
        {
            get => RijndaelManagedEncryption.DecryptRijndael(EncryptedServicePassword, _salt);
            set => EncryptedServicePassword = RijndaelManagedEncryption.EncryptRijndael(value, _salt);
        }

        public string ServiceUrl { get; set; }

        public string ServiceUsername { get; set; }

        public SpreadsheetNumberColumnHandling SpreadsheetNumberColumnHandling
        {
            get
            {
                // The registry is read lazily. Because the check compares the field to the enum's
                // default member, a stored or assigned value equal to that default makes every
                // read go back to the registry.
                if (_spreadsheetNumberColumnHandling == default(SpreadsheetNumberColumnHandling))
                {
                    var spreadsheetHandling = GetSpreadsheetNumberColumnHandlingFromRegistry();

                    if (spreadsheetHandling == null)
                    {
                        // When the registry can't be read, Decimal is used and the flag records
                        // this for the caller, but the default field value is replaced, so the
                        // next read does not retry the registry.
                        _spreadsheetNumberColumnHandling = SpreadsheetNumberColumnHandling.Decimal;
                        WasUnableToReadSpreadsheetNumberColumnHandlingFromRegistry = true;
                    }
                    else
                    {
                        _spreadsheetNumberColumnHandling = (SpreadsheetNumberColumnHandling)spreadsheetHandling;
                    }
                }

                return _spreadsheetNumberColumnHandling;
            }
            set => _spreadsheetNumberColumnHandling = value;
        }

        public bool WaitForProcessingCompletion { get; set; }

        /// <summary>
        /// Each error line is the key followed by its reason, for example "Invalid parameter name
        /// 'a-b'. Parameter name contains special characters.", and the lines are separated by a
        /// blank line under a fixed heading.
        /// </summary>
        public static string CreateInvalidParametersMessage(List<KeyValuePair<string, string>> invalidParameters)
        {
            var errors = new List<string>();

            foreach (var invalidParameter in invalidParameters)
            {
                errors.Add(invalidParameter.Key + invalidParameter.Value);
            }

            var fullError = $"There are invalid parameters defined in the Parameters tab." + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine + Environment.NewLine, errors);
            return fullError;
        }

        /// <summary>
        /// Reads the default value of the DefaultSpreadsheetNumberColumnHandling key under HKLM
        /// SOFTWARE\Classes\DorlavexSyncFile and parses it as an enum member name. Enum.Parse is
        /// case-sensitive here.
        /// </summary>
        private static SpreadsheetNumberColumnHandling? GetSpreadsheetNumberColumnHandlingFromRegistry()
        {
            try
            {
                using (var hklm = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\"))
                {
                    var value = hklm.OpenSubKey(@"DorlavexSyncFile\DefaultSpreadsheetNumberColumnHandling").GetValue("").ToString();
                    return (SpreadsheetNumberColumnHandling)Enum.Parse(typeof(SpreadsheetNumberColumnHandling), value);
                }
            }
            catch (Exception)
            {
                // Any failure returns null, whether a key is missing (a null reference) or the
                // text is not a member name, and the getter above then uses its fallback.
                return default;
            }
        }

        private string GetOutputDirectory()
        {
            // A blank FilePath yields null even when an override is set, so the override only
            // applies to a data source that has a file.
            if (string.IsNullOrWhiteSpace(FilePath))
            {
                return null;
            }

            if (!string.IsNullOrWhiteSpace(OutputDirectoryOverride))
            {
                return OutputDirectoryOverride;
            }

            var directory = Path.GetDirectoryName(FilePath);
            var name = Path.GetFileNameWithoutExtension(FilePath);
            // For example, C:\Data\orders.sync gives C:\Data\orders_Files.
            return directory + @"\" + name + "_Files";
        }

        public string CurrentDirectory => Path.Combine(OutputDirectory, "Current");

        public string DiffsDirectory => Path.Combine(OutputDirectory, "Diffs");

        public string ExtractDirectory => Path.Combine(OutputDirectory, "Extract");

        public void MoveItemEarlierInSequence(Guid dataItemID)
        {
            MoveItemInSequenceBy(DataItems, dataItem => dataItem.Guid == dataItemID, -1);
        }

        public void MoveItemLaterInSequence(Guid dataItemID)
        {
            MoveItemInSequenceBy(DataItems, dataItem => dataItem.Guid == dataItemID, 1);
        }

        public void MoveIterationEarlierInSequence(Guid iterationId)
        {
            MoveItemInSequenceBy(Iterations, iteration => iteration.Id == iterationId, -1);
        }

        public void MoveIterationLaterInSequence(Guid iterationId)
        {
            MoveItemInSequenceBy(Iterations, iteration => iteration.Id == iterationId, 1);
        }

        /// <summary>
        /// Removes the item and reinserts it, wrapping at both ends. The item must be present:
        /// FindIndex returns -1 otherwise and the indexer throws.
        /// </summary>
        private void MoveItemInSequenceBy<T>(List<T> sequence, Predicate<T> itemSelector, int moveBy)
        {
            var itemIndex = sequence.FindIndex(itemSelector);
            var item = sequence[itemIndex];
            
            // With four items [a,b,c,d], moving a by -1 gives (0-1+4)%4=3, so a goes to the end;
            // moving d by +1 gives (3+1+4)%4=0, so d goes to the front; moving b by +1 gives 2,
            // and inserting into [a,c,d] yields [a,c,b,d].
            var newItemIndex = (itemIndex + moveBy + sequence.Count) % sequence.Count;

            sequence.RemoveAt(itemIndex);
            sequence.Insert(newItemIndex, item);
        }

        public string PreviousDirectory => Path.Combine(OutputDirectory, "Previous");

        /// <summary>
        /// Validation runs against the given parameters before the add. On failure the reason is
        /// logged at Info level and thrown, and the item is not added.
        /// </summary>
        public void AddDataItem(DataItem dataItem, ILogger logger, IParametersProvider parametersProvider)
        {
            var (isValid, validationFailureReason) = dataItem.Validate(parametersProvider);
            if (!isValid)
            {
                logger.Info("Invalid data source: " + validationFailureReason);
                throw new Exception("Invalid data source: " + validationFailureReason);
            }

            DataItems.Add(dataItem);
        }

        public void RemoveDataItem(Guid itemToRemoveID)
        {
            // First throws InvalidOperationException when no top-level item has this ID.
            DataItems.Remove(DataItems.First(ds => ds.Guid == itemToRemoveID));
        }

        public void ReplaceItemByID(DataItem item)
        {
            // Matches by Guid among top-level items only, keeping the list position; an unknown ID
            // leaves the list unchanged.
            var itemIndex = DataItems.FindIndex(i => i.Guid == item.Guid);
            if (itemIndex >= 0)
            {
                DataItems[itemIndex] = item;
            }
        }

        public void ClearMD5s()
        {
            foreach (var dataItem in DataItems)
            {
                dataItem.ClearMD5s();
            }
        }

        public List<KeyValuePair<string, string>> GetInvalidParameters()
        {
            // Compares case-insensitively against the names already seen, so the first of two
            // names differing only by case passes and the second is reported.
            bool HasDuplicateParameters(string parameterName, List<string> parameters)
            {
                return parameters.Any(p => p.Equals(parameterName, StringComparison.InvariantCultureIgnoreCase));
            }

            bool HasSpecialCharacters(string parameterName)
            {
                // Spaces are stripped before the check, so "Start Date" passes, while "Start_Date"
                // fails on its underscore.
                var removedWhitespace = parameterName.Replace(" ", "");

                return Regex.IsMatch(removedWhitespace, @"[^a-zA-Z0-9]");
            }

            var invalidParameters = new List<KeyValuePair<string, string>>();
            var supportedParameters = new List<string>();

            foreach (var parameter in Parameters)
            {
                var invalidParameterNameDescription = $"Invalid parameter name '{parameter.Name}'. ";

                // A name can get two entries, one for special characters and one for being a
                // duplicate.
                if (HasSpecialCharacters(parameter.Name))
                {
                    invalidParameters.Add(new KeyValuePair<string, string>(invalidParameterNameDescription, "Parameter name contains special characters."));
                }
                if (HasDuplicateParameters(parameter.Name, supportedParameters))
                {
                    invalidParameters.Add(new KeyValuePair<string, string>(invalidParameterNameDescription, "Parameter name is already in use."));
                }

                supportedParameters.Add(parameter.Name);
            }

            return invalidParameters;
        }

        public bool HasExistingItemWithDifferentID(string name, Guid? dataItemID)
        {
            // A null dataItemID never equals a Guid, so any item with that name counts. Name
            // matching ignores case, so "Orders" clashes with "orders".
            return DataItems.Any(ds => ds.Guid != dataItemID && string.Equals(ds.Name, name, StringComparison.InvariantCultureIgnoreCase));
        }

        public void RemoveBlankParameters()
        {
            RemoveBlankParameters(Parameters);

            foreach (Iteration iteration in Iterations)
            {
                RemoveBlankParameters(iteration.Parameters);
            }
        }

        private void RemoveBlankParameters(List<Parameter> parameters)
        {
            // Only null or empty names are removed; a name made of spaces stays and passes the
            // special-character check once its spaces are stripped.
            parameters.RemoveAll(parameter => string.IsNullOrEmpty(parameter.Name));
        }

        public void ReplaceDatabaseProperties(DatabaseProperties originalDatabaseProperties, DatabaseProperties newDatabaseProperties)
        {
            foreach (DataItem dataItem in DataItems)
            {
                // Looks up a public property named DatabaseProperties by reflection, so any
                // top-level item with such a property is covered, whether or not it implements
                // IHasDatabaseDetails.
                var databasePropertiesInfo = dataItem.GetType().GetProperty("DatabaseProperties");

                if (databasePropertiesInfo != null)
                {
                    var dataItemDatabaseProperties = databasePropertiesInfo.GetValue(dataItem, null) as DatabaseProperties;

                    // A null value on the item gives null here, which is not true, so such items
                    // are skipped rather than throwing.
                    if (dataItemDatabaseProperties?.Equals(originalDatabaseProperties) == true)
                    {
                        databasePropertiesInfo.SetValue(dataItem, newDatabaseProperties, null);
                    }
                }
            }
        }

        /// <summary>
        /// Follows the XmlSerializer ShouldSerialize convention: the flag is written only when
        /// true, and a missing element reads back as false.
        /// </summary>
        public bool ShouldSerializeIsRealTimeFeatureEnabled()
        {
            return IsRealTimeFeatureEnabled;
        }


        public string ToXML()
        {
            try
            {
                var xmlns = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops the serializer adding the
                // xsi and xsd declarations to the root element.
                xmlns.Add(string.Empty, string.Empty);

                var serializer = new System.Xml.Serialization.XmlSerializer(
                    typeof(DataSource),
                    DataItemTypes);

                using (var writer = new StringWriter())
                {
                    serializer.Serialize(writer, this, xmlns);
                    return writer.ToString();
                }
            }
            catch (Exception e)
            {
                // Serialization errors are rethrown with the original exception kept as
                // InnerException.
                throw new Exception("Unable to serialize source to XML.", e);
            }
        }

        [XmlIgnore]
        public bool WasUnableToReadSpreadsheetNumberColumnHandlingFromRegistry { get; set; }

        public string ZipsDirectory => Path.Combine(OutputDirectory, "Zips");

        public IEnumerable<ItemDto> GetAllClientItems(IParametersProvider parametersProvider)
        {
            // ToList converts every item straight away, so the parameters are applied at this call
            // rather than when the result is enumerated.
            return GetAllTabularDataItems()
                .Select(i => i.AsDorlavexSyncModelsItem(parametersProvider)).ToList();
        }

        public IEnumerable<ItemDto> GetAllSelectedClientItems(IParametersProvider parametersProvider)
        {
            return GetAllTabularDataItems()
                .Where(i => i.IsSelected)
                .Select(i => i.AsDorlavexSyncModelsItem(parametersProvider)).ToList();
        }

        public IEnumerable<TabularDataItem> GetAllTabularDataItems()
        {
            IEnumerable<TabularDataItem> GetAllTabularDataItems(IEnumerable<DataItem> dataItems)
            {
                var itemList = new List<TabularDataItem>();

                foreach (var dataItem in dataItems)
                {
                    // Cases are tried in order, so an item matching TabularDataItem is added
                    // itself and its children are not searched; items matching neither case are
                    // dropped. Results are depth-first, in list order.
                    switch (dataItem)
                    {
                        case TabularDataItem tabularDataItem:
                            itemList.Add(tabularDataItem);
                            break;
                        case DataItemCollection dataItemCollection:
                            itemList.AddRange(GetAllTabularDataItems(dataItemCollection.Children));
                            break;
                    }
                }
                return itemList;
            }

            return GetAllTabularDataItems(DataItems);
        }

        [XmlIgnore]
        string IDataSource.DefaultLogger => DefaultLogger;

        public void UpdateChildren(ILogger logger, IParametersProvider parametersProvider)
        {
            void UpdateChildrenInternal(IEnumerable<DataItem> dataItems)
            {
                foreach (var dataItem in dataItems.OfType<DataItemCollection>())
                {
                    // In SelectedOnly mode only selected collections are refreshed; in any other
                    // mode all collections that are not disabled are refreshed.
                    if ((RunMode != "SelectedOnly" && !dataItem.IsDisabled) ||
                        (RunMode == "SelectedOnly" && dataItem.IsSelected))
                    {
                        dataItem.UpdateChildren(logger, parametersProvider);
                    }
                    // Children always take the parent's flags, even when the parent was not
                    // refreshed, and this happens before the recursion, so a nested collection is
                    // judged by the flags inherited from above.
                    dataItem.Children.ForEach(i => i.IsDisabled = dataItem.IsDisabled);
                    dataItem.Children.ForEach(i => i.IsSelected = dataItem.IsSelected);
                    UpdateChildrenInternal(dataItem.Children);
                }
            }

            UpdateChildrenInternal(DataItems);
        }
    }
}
