/*
 * Turns the stored custom period types, each with its custom periods, into new cross-runtime
 * CustomPeriodType and CustomPeriod objects for callers outside the entity model.
 */
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.Entities;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using CustomPeriod = Dorlavex.Sync.CrossRuntime.CustomPeriod;
using CustomPeriodType = Dorlavex.Sync.CrossRuntime.CustomPeriodType;

namespace Dorlavex.Master.ETL.Interfacing;

internal class CustomPeriodTypeProvider : ICustomPeriodTypeProvider
{
    public CustomPeriodTypeProvider(IMasterEntities masterEntities)
    {
        MasterEntities = masterEntities;
    }

    private IMasterEntities MasterEntities { get; }

    public IEnumerable<CustomPeriodType> GetCustomPeriodTypes()
    {
        // Include loads each type's periods in the same query. AsEnumerable makes the
        // object-building Select run in memory rather than in the database. The outer and inner
        // ToList calls build every object before returning, so callers never touch the entity
        // context later.
        return MasterEntities.CustomPeriodTypes
            .Include(nameof(CustomPeriodType.CustomPeriods))
            .AsEnumerable()
            .Select(customPeriodType => new CustomPeriodType
            {
                ID = customPeriodType.ID,
                Name = customPeriodType.Name,
                CustomPeriods = customPeriodType.CustomPeriods.Select(customPeriod => new CustomPeriod
                {
                    ID = customPeriod.ID,
                    Name = customPeriod.Name,
                    CustomYear = customPeriod.CustomYear,
                    StartAt = customPeriod.StartAt,
                    EndAt = customPeriod.EndAt
                }).ToList()
            }).ToList();
    }
}
