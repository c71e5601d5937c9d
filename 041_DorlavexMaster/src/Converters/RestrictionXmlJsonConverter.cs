/*
 * Turns a JSON restriction string into a RestrictionXml and returns null for blank input or "{}".
 * An empty Dimensions, Streams or Measures list is reset to null unless its key appears in the
 * input. This keeps an absent section distinct from an explicitly empty one.
 */
using Newtonsoft.Json;
using Dorlavex.QueryModels;

namespace Dorlavex.Master.Converters
{
    public class RestrictionXmlJsonConverter : IRestrictionXmlJsonConverter
    {
        public RestrictionXml Convert(string input)
        {
            if (string.IsNullOrWhiteSpace(input) || input == "{}")
            {
                return null;
            }

            var result = JsonConvert.DeserializeObject<RestrictionXml>(input);

            // Contains is a plain text search, so the key appearing anywhere in the string keeps
            // the empty list.
            if (result.Dimensions?.Count == 0 && !input.Contains("Dimensions"))
            {
                result.Dimensions = null;
            }

            if (result.Streams?.Count == 0 && !input.Contains("Streams"))
            {
                result.Streams = null;
            }

            if (result.Measures?.Count == 0 && !input.Contains("Measures"))
            {
                result.Measures = null;
            }

            // An empty DimensionSplitCriteria list is always set to null, whatever the input text
            // contains.
            if (result.DimensionSplitCriteria?.Count == 0)
            {
                result.DimensionSplitCriteria = null;
            }

            return result;
        }
    }
}
