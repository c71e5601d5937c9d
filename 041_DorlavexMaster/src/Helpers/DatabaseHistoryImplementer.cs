using Dorlavex.Master.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Dorlavex.Master.Helpers
{
    public static class DatabaseHistoryImplementer
    {
        /// <summary>
        /// Retrieves history specific to a type of value - e.g. user, database, project or calender names.
        /// </summary>
        public static IEnumerable<DatabaseHistory> GetHistoryForType(IEnumerable<DatabaseHistory> currentHistory, string type, string value)
        {
            return currentHistory.Where(x => x.Type == type && x.Value == value);
        }

        /// <summary>
        /// Checks the given object to see if it requires updating to make sure that it is pointing at the correct
        /// entity (which has been renamed since it was last built). This does not handle inherited properties - someone
        /// needs to work out how to get undefined vs. base class and set the inherited values as appropriate if this is
        /// necessary in the future.
        /// This is loosely validated as it pulls out essential information from the objects using reflection.
        /// </summary>
        public static void Implement(this object objectToCheck, string propertyName, string type, IEnumerable<DatabaseHistory> historySnapshot)
        {
            if (objectToCheck == null)
            {
                return;
            }

            PropertyInfo objectPropInfo = objectToCheck.GetType().GetProperty(propertyName);
            // Reflection returns null for a missing property or a value that is not a string, and
            // both cases leave the object unchanged.
            string propValue = objectPropInfo?.GetValue(objectToCheck, null) as string;

            if (propValue == null)
            {
                return;
            }

            // Only entries of the same type whose recorded value equals the property's current
            // string are considered.
            IEnumerable<DatabaseHistory> historyToConsider = GetHistoryForType(historySnapshot, type, propValue);

            if (!historyToConsider.Any())
            {
                return; // The current value has no relevance to what we are checking against.
            }

            if (historyToConsider.Any(x => x.IsCurrent == true))
            {
                return; // The current value is still correct.
            }

            // All rows that share a TypeID are names of the same entity over time. The first match
            // supplies that id, and the row flagged current for it gives the present name.
            int oldId = historyToConsider.First().TypeID;
            IEnumerable<DatabaseHistory> currentHistory = historySnapshot.Where(x => (x.Type == type) && (x.TypeID == oldId) && (x.IsCurrent == true));

            if (currentHistory.Count() == 0)
            {
                return;  // The entity has been removed - do nothing for now.
            }

            string updatedValue = currentHistory.First().Value;

            // Replace the property with the updated value.
            objectPropInfo.SetValue(objectToCheck, updatedValue, null);
        }
    }
}
