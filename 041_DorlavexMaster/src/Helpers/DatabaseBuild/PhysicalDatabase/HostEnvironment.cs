/*
 * Finds the directories that SQL Server places database data and log files in, and the size of a
 * database's data file, by reading the file specs of that database. File specs are cached per
 * database name in _filespecs. The constructor loads the sync database's specs eagerly through the
 * master connection. Specs for other databases load lazily through the sync connection, and only
 * if the database exists. Cached entries are never refreshed, and the host platform is read once
 * at construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Shared.Extensions;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Helpers.DatabaseBuild.PhysicalDatabase;

public class HostEnvironment : IHostEnvironment
{
    private readonly IWrappedSqlConnection _masterConnection;
    //The host environment is DB agnostic, that is the processing script should decide which DB to use and set this cached connection accordingly
    private readonly IWrappedSqlConnection _syncConnection;

    //This is the only state scope we ever use, allowing us to check files immediately before changing their size (to detect parallel processes using BuildAndDeploy)
    private readonly Dictionary<string, List<FilespecDTO>> _filespecs;
    private readonly bool _isLinux;

    public HostEnvironment(IWrappedSqlConnection masterConnection, IWrappedSqlConnection syncConnection)
    {
        _masterConnection = masterConnection;
        _syncConnection = syncConnection;
        // The platform string must equal "Linux" exactly for IsLinux to be true.
        _isLinux = _masterConnection.GetSQLServerHostPlatform() == "Linux";
        _filespecs = new Dictionary<string, List<FilespecDTO>>
        {
            //Initialised with the sync database's filespecs, read through master
            { _syncConnection.DatabaseName, _masterConnection.DatabaseFilespecs(_syncConnection.DatabaseName).ToList() }
        };
    }

    /// <summary>
    /// A database that doesn't exist yields None and isn't cached, so a later call checks again
    /// whether it exists.
    /// </summary>
    private Maybe<List<FilespecDTO>> GetFilespecs(string databaseName)
    {
        if (!_filespecs.ContainsKey(databaseName) &&
            _syncConnection.DatabaseExists(databaseName))
        {
            _filespecs[databaseName] = _syncConnection.DatabaseFilespecs(databaseName).ToList();
        }
        return !_filespecs.ContainsKey(databaseName) ? Maybe<List<FilespecDTO>>.None : _filespecs[databaseName];
    }
    public bool IsLinux => _isLinux;

    public string GetDataDirectoryName()
    {
        return GetDirectoryName(fsList => fsList.DataFiles().TryFirst());
    }

    public string GetLogDirectoryName()
    {
        return GetDirectoryName(fsList => fsList.LogFiles().TryFirst());
    }

    /// <summary>
    /// Always works on the sync database, taking the directory of the first file that the filter
    /// picks. When nothing is found, it throws with text listing the cached specs, or saying there
    /// were none or that the database is absent.
    /// </summary>
    string GetDirectoryName(Func<IEnumerable<FilespecDTO>, Maybe<FilespecDTO>> fileTypeFilter)
    {
        var filespecs = GetFilespecs(_syncConnection.DatabaseName);
        var debugInformation = filespecs.Map(fsList => $"Found {fsList.Count} filespecs for {_syncConnection.DatabaseName}:\r\n" +
            string.Join("\r\n", fsList.Select(fs => fs.ToString())))
            .GetValueOrDefault(() => _syncConnection.DatabaseExists(_syncConnection.DatabaseName) ? $"No filespecs for {_syncConnection.DatabaseName}." : $"Database {_syncConnection.DatabaseName} doesn't exist.");

        var physicalName = filespecs.Bind(fileTypeFilter)
            .Map(fs => Path.GetDirectoryName(fs.PhysicalName));

        if (physicalName.HasNoValue)
        {
            throw new Exception("Could not find physical file name.\r\n" + debugInformation);
        }

        return physicalName.GetValueOrThrow();
    }

    /// <summary>
    /// None when the database doesn't exist, has no data file, or the mapped spec has no size.
    /// </summary>
    public Maybe<Shared.Units.InformationSize> GetDataFileSize(string databaseName)
    {
        return GetFilespecs(databaseName)
            .Bind(fsList => fsList.DataFiles().TryFirst())
            .Bind(dto => FilespecMapping.MapToFileSpec(dto).Size);
    }
}
