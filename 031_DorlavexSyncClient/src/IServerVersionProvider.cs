/*
 * Gets the server version text and a client download Uri wrapped in a Result.
 */
using CSharpFunctionalExtensions;
using System;
using System.Threading.Tasks;

namespace Dorlavex.Sync.Client
{
    public interface IServerVersionProvider
    {
        Task<string> GetServerVersionString();

        Task<Result<Uri>> GetSyncClientDownloadUri();
    }
}
