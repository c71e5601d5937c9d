using System.Collections.Generic;
using Dorlavex.Query.QueryProcessing.CountMeasures.Selections.Measures;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.Selections
{
    internal class QuerySelections
    {
        /// <summary>
        /// Creates the dimension entry on first use, then merges the property selection into it.
        /// </summary>
        public void AddPropertySelection(DimensionSelectionIdentifier identifier, PropertySelection propertySelection)
        {
            GetDimensionSelection(identifier).AddPropertySelection(propertySelection);
        }

        public void AddMeasureSelection(MeasureSelectionIdentifier identifier, MeasureSelection measureSelection)
        {
            GetMeasureSelection(identifier).Add(measureSelection);
        }

        /// <summary>
        /// Returns the dictionary's live value collection, so it reflects any selections added
        /// after the call.
        /// </summary>
        public ICollection<DimensionSelection> GetCurrentDimensionSelections()
        {
            return DimensionSelections.Values;
        }

        public Dictionary<MeasureSelectionIdentifier, List<MeasureSelection>> GetCurrentMeasureSelections()
        {
            return MeasureSelections;
        }

        private Dictionary<DimensionSelectionIdentifier, DimensionSelection> DimensionSelections { get; set; } = new Dictionary<DimensionSelectionIdentifier, DimensionSelection>();

        //Using a dict<list<selection>> instead of a dict<dict<int,selection>> because
        //which one's the first in the dictionary's inner dictionary is going to vary by how
        //the query was invoked and I don't want the caller to have to write different logic to
        //deal with each individual case. This way we just get all the needed inner selections.
        private Dictionary<MeasureSelectionIdentifier, List<MeasureSelection>> MeasureSelections { get; set; } = new Dictionary<MeasureSelectionIdentifier, List<MeasureSelection>>();

        /// <summary>
        /// Creates an empty list on first use, so callers never see a missing key.
        /// </summary>
        private List<MeasureSelection> GetMeasureSelection(MeasureSelectionIdentifier identifier)
        {
            if (!MeasureSelections.ContainsKey(identifier))
            {
                MeasureSelections[identifier] = new List<MeasureSelection>();
            }

            return MeasureSelections[identifier];
        }

        /// <summary>
        /// Entries are created lazily. Dimensions that never receive a property selection never
        /// appear in GetCurrentDimensionSelections.
        /// </summary>
        private DimensionSelection GetDimensionSelection(DimensionSelectionIdentifier identifier)
        {
            if (!DimensionSelections.ContainsKey(identifier))
            {
                var dimensionSelection = new DimensionSelection(identifier);
                DimensionSelections[identifier] = dimensionSelection;
            }

            return DimensionSelections[identifier];
        }
    }
}
