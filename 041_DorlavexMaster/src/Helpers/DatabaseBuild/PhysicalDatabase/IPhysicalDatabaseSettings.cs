/*
 * Holds optional data (MDF) and log (LDF) file paths and maximum sizes for a physical database,
 * and EnsureMaxFileSizesExist takes a default maximum file size.
 */
using CSharpFunctionalExtensions;
using Shared.Units;

namespace Dorlavex.Master.Helpers.DatabaseBuild.PhysicalDatabase
{
    public interface IPhysicalDatabaseSettings
    {
        Maybe<string> MDFPath { get; }
        Maybe<InformationSize> MaxDataSize { get; }

        Maybe<string> LDFPath { get; }
        Maybe<InformationSize> MaxLogSize { get; }

        void EnsureMaxFileSizesExist(InformationSize defaultMaxFileSize);
    }
}
