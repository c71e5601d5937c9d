/*
 * Validation reports nest: a model report holds its own messages, per-property messages and
 * collection reports, and a collection report holds model reports. ToFlatMessages walks this tree
 * depth-first into one list of strings.
 */
using System.Collections.Generic;

namespace Dorlavex.Models.Validators
{
    public class ValidationReport
    {
        public HashSet<string> Messages { get; set; }
        public virtual IEnumerable<string> ToFlatMessages()
        {
            return new List<string>(Messages);
        }
    }

    public class ModelReport : ValidationReport
    {
        public string ModelType { get; set; }
        public string ModelIdentifier { get; set; }
        public Dictionary<string, HashSet<string>> PropertiesMessages { get; set; }
        public List<CollectionReport> CollectionReports { get; set; }
        /// <summary>
        /// Output order is own messages, then each property's messages suffixed with ": " and
        /// ModelIdentifier, with the property name dropped, then collection reports in list order.
        /// E.g. "Name is required" for identifier "Orders" becomes "Name is required: Orders".
        /// Messages, PropertiesMessages and CollectionReports must all be non-null.
        /// </summary>
        public override IEnumerable<string> ToFlatMessages()
        {
            var returnMessages = new List<string>();
            returnMessages.AddRange(base.ToFlatMessages());
            foreach (var kvp in PropertiesMessages)
            {
                foreach (var message in kvp.Value)
                {
                    returnMessages.Add(message + ": " + ModelIdentifier);
                }
            }
            foreach (var thing in CollectionReports)
            {
                returnMessages.AddRange(thing.ToFlatMessages());
            }
            return returnMessages;
        }
    }

    public class CollectionReport : ValidationReport
    {
        public string CollectionName { get; set; }
        public List<ModelReport> ModelReports { get; set; }
        /// <summary>
        /// Own messages first, then each model report flattened in turn. ModelReports must be
        /// non-null.
        /// </summary>
        public override IEnumerable<string> ToFlatMessages()
        {
            var returnMessages = new List<string>();
            returnMessages.AddRange(base.ToFlatMessages());
            foreach (var thing in ModelReports)
            {
                returnMessages.AddRange(thing.ToFlatMessages());
            }
            return returnMessages;
        }
    }
}
