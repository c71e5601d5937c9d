/*
 * Defines the services a custom action receives: cancellation, named SQL connections, parameters,
 * query export, SFTP, SMTP, sync control, CSV conversion and output. Sync work is split between
 * sources and items, each addressed by name strings, with Start, End, Fail and Cancel members for
 * reporting progress and outcome. Item data can arrive as a DataTable, a typed sequence or an
 * ApiDataRequest. It can be appended, incremented by one column or by a key, or snapshotted.
 * ISyncAPI and ISyncItemsAPI extend IDisposable, so their holder must dispose them.
 */
using Dorlavex.Sync.CrossRuntime;
using Dorlavex.SharedModels.Sync;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Threading;

namespace Dorlavex.SharedModels.CustomActions
{
    public interface ICustomActionsAPI
    {
        // Methods/Properties
        CancellationToken CancellationToken { get; }
        /// <summary>
        /// Four distinct SqlConnection properties sit alongside the higher-level Database, Query
        /// and Sync services.
        /// </summary>
        SqlConnection CrmConnection { get; }
        IDatabaseAPI Database { get; }
        SqlConnection MasterConnection { get; }
        IParametersAPI Parameter { get; }
        object Parameters { get; }
        IQueryAPI Query { get; }
        SqlConnection RebatesConnection { get; }
        ISftpAPI SFTP { get; }
        ISmtpAPI SMTP { get; }
        ISyncAPI Sync { get; }
        SqlConnection SyncConnection { get; }
        string TempFilesLocation { get; }
        IUtilities Utilities { get; }
        void Output(object value);
        void OutputLine(object value);

    }

    public interface IDatabaseAPI
    {
        // Methods/Properties
        void QueueBuild(int databaseID);
    }

    public interface IHeader
    {
        // Methods/Properties
        string Name { get; }
        string Value { get; }
    }

    public interface IParametersAPI
    {
        // Methods/Properties
        string Get(string parameterName);
        /// <summary>
        /// Get returns the raw string, GetTypedParameter a TypedParameterDTO, and Set accepts any
        /// object value.
        /// </summary>
        TypedParameterDTO GetTypedParameter(string parameterName);
        void Set(string parameterName, object parameterValue);
    }

    public interface IQueryAPI
    {
        // Methods/Properties
        void QueryToCsvFile(int databaseID, string queryJSON, string filePath);
        void FavouriteToCsvFile(int favouriteID, string filePath);
        DataTable QueryToDataTable(int databaseID, string queryJson);
        DataTable FavouriteToDataTable(int favouriteID);
    }

    public interface ISftpAPI
    {
        // Methods/Properties
        void Connect(ConnectionInfo connectionInfo);
        ConnectionInfo ConnectionInfo(string host, int port, string username, object auth);
        void Disconnect();
        /// <summary>
        /// Both transfer methods work on a Stream supplied by the caller, who creates and disposes
        /// it.
        /// </summary>
        void DownloadFile(string filePath, Stream fileStream);
        void UploadFile(string filePath, Stream fileStream);
        IEnumerable<SftpFile> ListFilesInDirectory(string path);
        PasswordAuthenticationMethod PasswordAuthentication(string username, string password);
        PrivateKeyAuthenticationMethod PrivateKeyAuthentication(string username, string keyPath, string password = null);
    }

    public interface ISmtpAPI
    {
        // Methods/Properties
        bool IsConfigured();
        /// <summary>
        /// Send has list and single-address overloads, and both default to an HTML body and null
        /// attachments.
        /// </summary>
        void Send(List<string> recipients, string subject, string body, bool isHTML = true, List<string> attachments = null);
        void Send(string emailAddress, string subject, string body, bool isHTML = true, List<string> attachments = null);
    }

    public interface ISyncAPI : IDisposable
    {
        ISyncItemsAPI Items { get; }
        /// <summary>
        /// Supplies severity strings for the string-typed severity argument of ISyncSourcesAPI.Log.
        /// </summary>
        SyncLogSeverities LogSeverities { get; }
        ISyncSourcesAPI Sources { get; }
    }
    public interface ISyncItemsAPI : IDisposable
    {
        // Methods/Properties
        void AppendData(string sourceName, string itemName, DataTable dataTable);        
        void AppendData<T>(string sourceName, string itemName, IEnumerable<T> objects);
        void AppendData(string sourceName, string itemName, ApiDataRequest apiDataRequest);        
        void ClearData(string sourceName, string itemName);        
        void Create(string sourceName, string itemName, string type = null);
        void CreateOrUpdateItem(string sourceName, string itemName, LoadTypeConfigDto loadTypeConfigDto, string type = null);
        void Delete(string sourceName, string itemName);        
        /// <summary>
        /// End reports a warning count for the named item, and Fail reports a message.
        /// </summary>
        void End(string sourceName, string itemName, int warningCount);        
        void Fail(string sourceName, string itemName, string message);        
        /// <summary>
        /// IncrementData names one incremental column, whereas IncrementDataByKey takes a list of
        /// column names.
        /// </summary>
        void IncrementData(string sourceName, string itemName, DataTable dataTable, string incrementalDataColumnName);
        void IncrementData<T>(string sourceName, string itemName, IEnumerable<T> objects, string incrementalDataColumnName);        
        void IncrementData(string sourceName, string itemName, ApiDataRequest apiDataRequest, string incrementalDataColumnName);
        void IncrementDataByKey<T>(string sourceName, string itemName, IEnumerable<T> objects, List<string> listOfColumnNames);        
        void IncrementDataByKey(string sourceName, string itemName, DataTable dataTable, List<string> listOfColumnNames);        
        void IncrementDataByKey(string sourceName, string itemName, ApiDataRequest apiDataRequest, List<string> listOfColumnNames);        
        /// <summary>
        /// Only this overload omits the snapshot period and time zone, and every other SnapshotData
        /// overload requires both.
        /// </summary>
        void SnapshotData(string sourceName, string itemName, DataTable dataTable);
        void SnapshotData(string sourceName, string itemName, DataTable dataTable, string snapshotPeriod,
            TimeZoneInfo timeZone);
        void SnapshotData<T>(string sourceName, string itemName, IEnumerable<T> objects, string snapshotPeriod, TimeZoneInfo timeZone);
        void SnapshotData(string sourceName, string itemName, ApiDataRequest apiDataRequest, string snapshotPeriod, TimeZoneInfo timeZone);
        void Start(string sourceName, string itemName);
        void StartWithTransaction(string sourceName, string itemName);
        void SyncUploadedFile(string sourceName, string itemName, UploadedFileParameters parameters);
    }

    public interface ISyncSourcesAPI
    {
        // Methods/Properties
        void Cancel(string sourceName);
        void Cancel(string sourceName, string message);
        void Create(string sourceName, string type = null);
        void Delete(string sourceName);
        void End(string sourceName);
        void Fail(string sourceName, string message);
        void Log(string sourceName, string severity, string message);
        void Process(string sourceName);
        void Start(string sourceName);
    }

    public interface IUtilities
    {
        // Methods/Properties
        DataTable CsvToDataTable(string filePath, string delimiter = ",", bool hasHeaders = true, char quote = '\"');
        void DataTableToCsv(string filePath, DataTable dataTable, string decimalFormat = null);
    }

}
