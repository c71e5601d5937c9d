/*
 * Holds custom periods keyed by name, so a name can appear only once, and compares two collections
 * by content. The enumerable constructor and Add both go through Dictionary insertion, so a
 * repeated name throws. Enumeration yields the stored periods in dictionary order, which is not
 * guaranteed to be insertion order.
 */
using Dorlavex.Master.Entities;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.CustomPeriods
{
    public class CustomPeriodCollection : IEnumerable<CustomPeriod>
    {
        private readonly Dictionary<string, CustomPeriod> _customPeriods;

        public CustomPeriodCollection()
        {
            _customPeriods = new Dictionary<string, CustomPeriod>();
        }

        public CustomPeriodCollection(IEnumerable<CustomPeriod> customPeriods)
        {
            // Unlike Add, this path does no null or CustomPeriodType checks.
            _customPeriods = customPeriods.ToDictionary(cp => cp.Name, cp => cp);
        }

        public void Add(CustomPeriod item)
        {
            if (item == null)
            {
                throw new System.ArgumentNullException(nameof(item), "The item to add cannot be null.");
            }

            if (item.CustomPeriodType == null)
            {
                throw new System.ArgumentException("The item's custom period type cannot be null.", nameof(item));
            }

            // Dictionary.Add throws ArgumentException if the name is already present.
            _customPeriods.Add(item.Name, item);
        }

        public IEnumerator<CustomPeriod> GetEnumerator()
        {
            foreach (var customPeriod in _customPeriods)
            {
                yield return customPeriod.Value;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public bool ContentsEqual(CustomPeriodCollection other)
        {
            if (other == null)
            {
                return false;
            }

            // If the counts match and every name in the other collection is found here, the two
            // sets of names are the same.
            if (_customPeriods.Count != other.Count())
            {
                return false;
            }

            bool equals = true;
            foreach (var otherCustomPeriod in other)
            {
                // A period only matches if this collection has one with the same name and
                // ValueEquals returns true. The loop stops at the first mismatch.
                var equal = _customPeriods.ContainsKey(otherCustomPeriod.Name)
                            && _customPeriods[otherCustomPeriod.Name].ValueEquals(otherCustomPeriod);
                equals &= equal;
                if (!equals) break;
            }

            return equals;
        }
    }
}
