/*
 * Turns an EFDatabase query into lightweight DatabaseMini models in two stages.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts;

internal static class MiniExtentions
{
    public static IEnumerable<DatabaseMini> SelectMiniEntityToModel(this IQueryable<EFDatabase> source)
    {
        // The first Select projects only seven columns, so the query fetches no more, and ToList
        // runs it. The second Select runs in memory, where
        // DatabaseRepository.EntityTypeToModelType can be called without translation by the query
        // provider; DisplayName becomes Title.
        return source
            .Select(d => new
                {
                    d.BuildScheduleJSON,
                    d.ID,
                    d.GlobalID,
                    d.Name,
                    d.DisplayName,
                    d.Type,
                    d.LastVerified
                })
            .ToList()
            .Select(d => new DatabaseMini
            {
                BuildScheduleJSON = d.BuildScheduleJSON,
                ID = d.ID,
                GlobalID = d.GlobalID,
                Name = d.Name,
                Title = d.DisplayName,
                Type = DatabaseRepository.EntityTypeToModelType(d.Type),
                LastVerified = d.LastVerified
            });
    }
}
