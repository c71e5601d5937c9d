/*
 * One labelled information entry: an identifier, a title, a number format and a list of values.
 */
using System.Collections.Generic;

namespace Dorlavex.Exports.Information
{
    public class QueryInformationPoint
    {
        public string ID { get; set; }
        public string NumberFormat { get; set; }
        public string Title { get; set; }
        public IEnumerable<string> Values { get; set; }
    }
}
