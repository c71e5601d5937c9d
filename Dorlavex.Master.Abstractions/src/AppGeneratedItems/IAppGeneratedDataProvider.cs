using System.Data;
using CSharpFunctionalExtensions;

namespace Dorlavex.Master.Abstractions.AppGeneratedItems
{
    /// <summary>
    /// Gives the data the application generates for app-generated items; None for an unknown ID.
    /// </summary>
    public interface IAppGeneratedDataProvider
    {
        Maybe<AppGeneratedMetadata> GetMetadata(AppGeneratedDataId appGeneratedDataId);

        Maybe<AppGeneratedData> GetData(AppGeneratedDataId appGeneratedDataId);

        Maybe<IDataReader> GetDataReader(AppGeneratedDataId appGeneratedDataId);
    }
}
