/*
 * Converts solution templates to and from JSON using Newtonsoft.Json's default settings, writing
 * indented text on serialization.
 */
using Newtonsoft.Json;

namespace Dorlavex.Master.Helpers.Solution
{
    public class SolutionTemplateJsonSerializer : ISolutionTemplateSerializer
    {
        public Models.Solutions.Solution Deserialize(string serializedSolutionTemplate)
        {
            return JsonConvert.DeserializeObject<Models.Solutions.Solution>(serializedSolutionTemplate);
        }

        public string Serialize(Models.Solutions.Solution solutionTemplate)
        {
            return JsonConvert.SerializeObject(solutionTemplate, Formatting.Indented);
        }
    }
}
