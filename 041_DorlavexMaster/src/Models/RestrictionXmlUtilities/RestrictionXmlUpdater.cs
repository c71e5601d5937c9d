/*
 * Rewrites the names inside a RestrictionXml to their current names found in database history.
 * UpdateWithLatestHistory sorts the history newest first by StartDate, then updates properties,
 * dimensions, streams and measures in that order. It changes the same RestrictionXml given to the
 * constructor and returns it. Dimensions, streams and measures are renamed through
 * DatabaseHistoryImplementer.Implement with a member name and a history type, while dimension
 * properties are resolved in this class.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.QueryModels;
using Dorlavex.Master.Helpers;

namespace Dorlavex.Master.Models.RestrictionXmlUtilities
{
    // The history comes from the database entity (EFDatabase.DatabaseHistories), not the model of the same name.
    using DatabaseHistory = Dorlavex.Master.Entities.DatabaseHistory;

    internal class RestrictionXmlUpdater
    {
        private RestrictionXml RestrictionToUpdate { get; }

        internal RestrictionXmlUpdater(RestrictionXml restrictionToUpdate)
        {
            RestrictionToUpdate = restrictionToUpdate;
        }

        internal RestrictionXml UpdateWithLatestHistory(IEnumerable<DatabaseHistory> allHistory)
        {
            // The ordering is deferred, so each later query sorts again. With newest first, every
            // First() call picks the match with the latest StartDate.
            var currentHistory = allHistory.OrderByDescending(x => x.StartDate);

            // Properties must go first, because they look up each criterion's dimension by the
            // name it has before UpdateDimensions renames it.
            UpdateProperties(currentHistory);

            UpdateDimensions(currentHistory);

            UpdateStreams(currentHistory);

            UpdateMeasures(currentHistory);

            return RestrictionToUpdate;
        }

        private void UpdateDimensions(IEnumerable<DatabaseHistory> currentHistory)
        {
            foreach (var dimension in RestrictionToUpdate.Dimensions)
            {
                DatabaseHistoryImplementer.Implement(dimension, "Name", "Dimension", currentHistory);
            }

            // Each split criterion, and each of its entity criteria, holds its own Dimension name,
            // so each needs renaming.
            foreach (var dimensionCriteria in RestrictionToUpdate.DimensionSplitCriteria)
            {
                DatabaseHistoryImplementer.Implement(dimensionCriteria, "Dimension", "Dimension", currentHistory);

                foreach (var foreignCriteria in dimensionCriteria.EntityCriteria)
                {
                    DatabaseHistoryImplementer.Implement(foreignCriteria, "Dimension", "Dimension", currentHistory);
                }
            }
        }

        private void UpdateMeasures(IEnumerable<DatabaseHistory> currentHistory)
        {
            foreach (var measure in RestrictionToUpdate.Measures)
            {
                DatabaseHistoryImplementer.Implement(measure, "Name", "Measure", currentHistory);
            }
        }

        private void UpdateProperties(IEnumerable<DatabaseHistory> currentHistory)
        {
            var allDimensionCriteria = RestrictionToUpdate.DimensionSplitCriteria;
            // Only the entity criteria nested under split criteria carry a Property to rename.
            foreach (var dimension in allDimensionCriteria.SelectMany(x => x.EntityCriteria))
            {
                var currentDimension = DatabaseHistoryImplementer.GetHistoryForType(currentHistory, "Dimension", dimension.Dimension);

                // Picks the property rows under that dimension whose value equals the stored
                // property name. First() throws if the dimension lookup returned nothing.
                var matches = currentHistory.Where(x => x.Type == "DimensionProperty" && x.ParentTypeID == currentDimension.First().TypeID && x.Value == dimension.Property);

                if (!matches.Any())
                    continue;

                // If any matching row is current, the stored name is already current and stays as
                // it is.
                if (matches.Any(x => x.IsCurrent == true))
                    continue;

                // TypeID follows the property across renames. For example, rows (7, Region, not
                // current) and (7, Area, current) turn Region into Area.
                var id = matches.First().TypeID;
                var propertyCurrentName = currentHistory.Where(x => x.Type == "DimensionProperty" && x.TypeID == id && x.ParentTypeID == currentDimension.First().TypeID && x.IsCurrent == true);

                // With no current row for that TypeID, the property is left unchanged.
                if (!propertyCurrentName.Any())
                {
                    continue;
                }
                dimension.Property = propertyCurrentName.First().Value;
            }
        }

        private void UpdateStreams(IEnumerable<DatabaseHistory> currentHistory)
        {
            foreach (var stream in RestrictionToUpdate.Streams)
            {
                DatabaseHistoryImplementer.Implement(stream, "Name", "Stream", currentHistory);
            }
        }
    }
}
