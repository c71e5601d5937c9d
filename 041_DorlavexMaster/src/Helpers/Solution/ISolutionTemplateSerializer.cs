/*
 * Converts a solution template to and from a string; the model type is fully qualified because
 * Solution here names the enclosing namespace.
 */
using Dorlavex.Master.Models.Solutions;

namespace Dorlavex.Master.Helpers.Solution
{
    public interface ISolutionTemplateSerializer
    {
        Dorlavex.Master.Models.Solutions.Solution Deserialize(string serializedSolutionTemplate);
        string Serialize(Dorlavex.Master.Models.Solutions.Solution solutionTemplate);
    }
}
