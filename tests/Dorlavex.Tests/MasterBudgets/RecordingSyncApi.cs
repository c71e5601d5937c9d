/*
 * Implements ISyncAPI, ISyncItemsAPI and ISyncSourcesAPI on one object. Items and Sources both
 * return this, so calls through either area land in one ordered Calls list. Each method builds a
 * string of area, method and source, plus the item name for items, and hands it to Record. Record
 * appends the string, then throws if FailOn is a prefix of it. The DataTable overloads of
 * AppendData and IncrementDataByKey also keep their arguments for assertions. Messages, warning
 * counts and the data of other overloads are dropped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Dorlavex.SharedModels.CustomActions;
using Dorlavex.SharedModels.Sync;

namespace Dorlavex.Tests.MasterBudgets
{
    /// <summary>
    /// Test double of the custom-action sync API: records each call as "Area.Method source[/item]" and
    /// throws from the call named in FailOn.
    /// </summary>
    internal class RecordingSyncApi : ISyncAPI, ISyncItemsAPI, ISyncSourcesAPI
    {
        /// <summary>
        /// Kept in call order, so a test can compare it against an exact expected sequence.
        /// </summary>
        public List<string> Calls { get; } = new List<string>();
        /// <summary>
        /// Matched as a prefix, so Items.Start also fails Items.StartWithTransaction, and
        /// Items.IncrementData also fails Items.IncrementDataByKey. Null disables failing.
        /// </summary>
        public string FailOn { get; set; }
        /// <summary>
        /// Null until the DataTable overload of IncrementDataByKey is called; each later call
        /// replaces it.
        /// </summary>
        public List<string> LastKeyColumns { get; private set; }
        /// <summary>
        /// Set by the DataTable overloads of AppendData and IncrementDataByKey, to the table from
        /// whichever of them ran last.
        /// </summary>
        public DataTable LastData { get; private set; }

        public ISyncItemsAPI Items => this;
        public ISyncSourcesAPI Sources => this;
        /// <summary>
        /// No severities object is provided, so code that reads through it gets null.
        /// </summary>
        public SyncLogSeverities LogSeverities => null;
        /// <summary>
        /// A no-op, so disposing the API neither ends nor clears anything recorded.
        /// </summary>
        public void Dispose() { }

        private void Record(string call)
        {
            // Appending before the throw keeps the failing call visible, so a test can see how far
            // the handler got.
            Calls.Add(call);
            if (FailOn != null && call.StartsWith(FailOn))
                throw new InvalidOperationException("failed: " + call);
        }

        // items
        public void AppendData(string sourceName, string itemName, DataTable dataTable) { LastData = dataTable; Record($"Items.AppendData {sourceName}/{itemName}"); }
        /// <summary>
        /// Only the DataTable overloads capture data; the generic and request overloads record the
        /// call alone.
        /// </summary>
        public void AppendData<T>(string sourceName, string itemName, IEnumerable<T> objects) => Record($"Items.AppendData {sourceName}/{itemName}");
        public void AppendData(string sourceName, string itemName, ApiDataRequest apiDataRequest) => Record($"Items.AppendData {sourceName}/{itemName}");
        public void ClearData(string sourceName, string itemName) => Record($"Items.ClearData {sourceName}/{itemName}");
        public void Create(string sourceName, string itemName, string type = null) => Record($"Items.Create {sourceName}/{itemName}");
        public void CreateOrUpdateItem(string sourceName, string itemName, LoadTypeConfigDto loadTypeConfigDto, string type = null) => Record($"Items.CreateOrUpdateItem {sourceName}/{itemName}");
        public void Delete(string sourceName, string itemName) => Record($"Items.Delete {sourceName}/{itemName}");
        /// <summary>
        /// warningCount is not recorded, so item ends with different counts look identical in
        /// Calls.
        /// </summary>
        public void End(string sourceName, string itemName, int warningCount) => Record($"Items.End {sourceName}/{itemName}");
        public void Fail(string sourceName, string itemName, string message) => Record($"Items.Fail {sourceName}/{itemName}");
        public void IncrementData(string sourceName, string itemName, DataTable dataTable, string incrementalDataColumnName) => Record($"Items.IncrementData {sourceName}/{itemName}");
        public void IncrementData<T>(string sourceName, string itemName, IEnumerable<T> objects, string incrementalDataColumnName) => Record($"Items.IncrementData {sourceName}/{itemName}");
        public void IncrementData(string sourceName, string itemName, ApiDataRequest apiDataRequest, string incrementalDataColumnName) => Record($"Items.IncrementData {sourceName}/{itemName}");
        public void IncrementDataByKey<T>(string sourceName, string itemName, IEnumerable<T> objects, List<string> listOfColumnNames) => Record($"Items.IncrementDataByKey {sourceName}/{itemName}");
        /// <summary>
        /// Arguments are captured before Record, so they are kept even when this call is made to
        /// fail.
        /// </summary>
        public void IncrementDataByKey(string sourceName, string itemName, DataTable dataTable, List<string> listOfColumnNames)
        {
            LastData = dataTable;
            LastKeyColumns = listOfColumnNames;
            Record($"Items.IncrementDataByKey {sourceName}/{itemName}");
        }
        public void IncrementDataByKey(string sourceName, string itemName, ApiDataRequest apiDataRequest, List<string> listOfColumnNames) => Record($"Items.IncrementDataByKey {sourceName}/{itemName}");
        public void SnapshotData(string sourceName, string itemName, DataTable dataTable) => Record($"Items.SnapshotData {sourceName}/{itemName}");
        public void SnapshotData(string sourceName, string itemName, DataTable dataTable, string snapshotPeriod, TimeZoneInfo timeZone) => Record($"Items.SnapshotData {sourceName}/{itemName}");
        public void SnapshotData<T>(string sourceName, string itemName, IEnumerable<T> objects, string snapshotPeriod, TimeZoneInfo timeZone) => Record($"Items.SnapshotData {sourceName}/{itemName}");
        public void SnapshotData(string sourceName, string itemName, ApiDataRequest apiDataRequest, string snapshotPeriod, TimeZoneInfo timeZone) => Record($"Items.SnapshotData {sourceName}/{itemName}");
        public void Start(string sourceName, string itemName) => Record($"Items.Start {sourceName}/{itemName}");
        public void StartWithTransaction(string sourceName, string itemName) => Record($"Items.StartWithTransaction {sourceName}/{itemName}");
        public void SyncUploadedFile(string sourceName, string itemName, UploadedFileParameters parameters) => Record($"Items.SyncUploadedFile {sourceName}/{itemName}");

        // sources
        public void Cancel(string sourceName) => Record($"Sources.Cancel {sourceName}");
        /// <summary>
        /// The message is dropped, and both Cancel overloads record the same string.
        /// </summary>
        public void Cancel(string sourceName, string message) => Record($"Sources.Cancel {sourceName}");
        /// <summary>
        /// Explicit implementations are callable only through an ISyncSourcesAPI reference such as
        /// Sources. On the class itself, Create, Delete, End, Fail and Start name only the item
        /// methods.
        /// </summary>
        void ISyncSourcesAPI.Create(string sourceName, string type) => Record($"Sources.Create {sourceName}");
        void ISyncSourcesAPI.Delete(string sourceName) => Record($"Sources.Delete {sourceName}");
        void ISyncSourcesAPI.End(string sourceName) => Record($"Sources.End {sourceName}");
        void ISyncSourcesAPI.Fail(string sourceName, string message) => Record($"Sources.Fail {sourceName}");
        public void Log(string sourceName, string severity, string message) => Record($"Sources.Log {sourceName}");
        public void Process(string sourceName) => Record($"Sources.Process {sourceName}");
        void ISyncSourcesAPI.Start(string sourceName) => Record($"Sources.Start {sourceName}");
    }
}
