/*
 * Finds designed databases whose latest project JSON lists the queried ID among its custom
 * periods, by enumerating every database entity and deserializing each project in memory.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models.Project;
using Shared.CQS;
using Newtonsoft.Json;

namespace Dorlavex.Master.Handlers.ShouldBuild
{
    public class GetIdsThatUseCustomPeriodTypeQueryHandler : IQueryHandler<GetIdsThatUseCustomPeriodTypeQuery, IEnumerable<int>>
    {
        private IDbSet<EFDatabase> DatabaseEntities { get; }

        public GetIdsThatUseCustomPeriodTypeQueryHandler(IDbSet<EFDatabase> databaseEntities)
        {
            DatabaseEntities = databaseEntities ?? throw new ArgumentNullException(nameof(DatabaseEntities));
        }

        public IEnumerable<int> Handle(GetIdsThatUseCustomPeriodTypeQuery query)
        {
            List<int> idsThatUsesCustomPeriodType = new List<int>();
            foreach (EFDatabase database in DatabaseEntities)
            {
                if (database.IsDesigned)
                {
                    var project = JsonConvert.DeserializeObject<Project>(database.LatestVersion.Project);
                    // Only custom periods count: if a project has custom periods with ids 3 and 7
                    // and a non-custom period with id 5, a query for 7 adds the database and a
                    // query for 5 does not.
                    if (project.Periods.Where(period => period.IsCustom()).Select(p => p.id).Contains(query.CustomPeriodTypeID))
                    {
                        idsThatUsesCustomPeriodType.Add(database.ID);
                    }
                }
            }
            return idsThatUsesCustomPeriodType;
        }
    }
}
