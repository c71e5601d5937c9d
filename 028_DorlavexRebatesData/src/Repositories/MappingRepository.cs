/*
 * Returns the RBTMapping row ID for a named element of a source database, creating the row on
 * first use. A lookup by database, name and type string runs first; only when it finds nothing is
 * the element's numeric ID fetched from a source database service built for that database, and a
 * new row inserted under a fresh GUID. The whole sequence runs in one InvokeInSessionAsync call,
 * and the private query and insert helpers are called only from inside it.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Dorlavex.Rebates.CoreServices;
using Dorlavex.Rebates.Domain.Entities;
using MappingType = Dorlavex.Rebates.Domain.Entities.MappingType;

namespace Dorlavex.Rebates.Data.Repositories
{
    internal class MappingRepository : IMappingRepository
    {
        private readonly ISourceDatabaseServiceFactory _sourceDatabaseServiceFactory;
        private readonly ISqlUnitOfWork _unitOfWork;

        public MappingRepository(
          ISqlUnitOfWork unitOfWork,
          ISourceDatabaseServiceFactory sourceDatabaseServiceFactory)
        {
            _unitOfWork = unitOfWork;
            _sourceDatabaseServiceFactory = sourceDatabaseServiceFactory;
        }

        public async Task<Guid> GetOrCreateMappingId(int databaseId, string mappedToName, MappingType type)
        {
            return await _unitOfWork.InvokeInSessionAsync(async () =>
            {
                var typeString = GetMappedType(type);
                var possibleId = await QueryMappingId(databaseId, mappedToName, typeString);

                if (possibleId.HasValue)
                    return possibleId.Value;

                var mappedToId = await GetMappedToId(databaseId, mappedToName, type);

                return await InsertAsync(typeString, mappedToId, mappedToName, databaseId);
            });
        }

        /// <summary>
        /// Turns the enum into the text stored in RBTMapping.Type; any other value throws
        /// InvalidDataException before any query runs.
        /// </summary>
        private static string GetMappedType(MappingType type)
        {
            switch (type)
            {
                case MappingType.Branch:
                    return "BRANCH";
                case MappingType.Scalar:
                    return "SCALAR";
                case MappingType.Stream:
                    return "STREAM";
                default:
                    throw new InvalidDataException($"Unknown type: {type}");
            }
        }

        /// <summary>
        /// Asks the source database for the element ID of the name, converting the type with
        /// ToCoreServicesType.
        /// </summary>
        private async Task<int> GetMappedToId(int databaseId, string name, MappingType type)
        {
            var sourceDatabaseService = _sourceDatabaseServiceFactory.Create(databaseId);

            return await sourceDatabaseService.GetElementIDAsync(type.ToCoreServicesType(), name);
        }

        private async Task<Guid> InsertAsync(string type, int mappedToId, string mappedToName, int databaseId)
        {
            // The GUID is generated in SQL with NEWID and returned by the final SELECT, so the
            // caller gets the same ID that was stored in the row.
            return await _unitOfWork.ExecuteScalarAsync<Guid>(
                $@"    DECLARE @Guid UNIQUEIDENTIFIER
    SET @Guid = NEWID()
    
    INSERT INTO RBTMapping
    (
        ID,
        Type,
        MappedToID,
        MappedToName,
        DatabaseId
    )
    VALUES
    (
        @Guid,
        @Type,
        @MappedToID,
        @MappedToName,
        @DatabaseId
    )
    SELECT @Guid;",
                new
                {
                    type,
                    mappedToId,
                    mappedToName,
                    databaseId
                });
        }

        private async Task<Guid?> QueryMappingId(int databaseId, string mappedToName, string type)
        {
            // Reads as Guid? so the no-row case, whose default is null, can be told apart from any
            // real ID through HasValue.
            return await _unitOfWork.QueryFirstOrDefaultAsync<Guid?>(
                $@"    SELECT ID
    FROM RBTMapping
    WHERE DatabaseId = @databaseId AND MappedToName = @mappedToName AND Type = @type",
                new
                {
                    databaseId,
                    mappedToName,
                    type
                });
        }
    }
}
