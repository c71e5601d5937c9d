/*
 * Reads sources as SourceDto by ID or by name, and copies an EFSource's common fields onto a
 * SourceDto.
 */
using Dorlavex.Sync.CrossRuntime.WebApi;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Sync.Server.Services
{
    public interface IInterimSourceRepository
    {
        SourceDto GetByID(int id);

        SourceDto GetByName(string name);

        void MapEntityToModelCommon(EFSource entity, SourceDto model);
    }
}
