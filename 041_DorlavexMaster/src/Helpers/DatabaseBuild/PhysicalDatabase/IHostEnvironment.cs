/*
 * Reports the host's data and log directory names, whether it runs Linux, and a database's data
 * file size, which may be absent.
 */
using CSharpFunctionalExtensions;
using Shared.Units;

namespace Dorlavex.Master.Helpers.DatabaseBuild.PhysicalDatabase
{
    public interface IHostEnvironment
    {
        string GetDataDirectoryName();
        string GetLogDirectoryName();
        bool IsLinux { get; }
        Maybe<InformationSize> GetDataFileSize(string databaseName);
    }
}
