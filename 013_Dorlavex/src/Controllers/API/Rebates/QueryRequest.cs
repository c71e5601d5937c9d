/*
 * Body of a GraphQL POST, holding the query text and an optional JSON object of variables that may
 * be null.
 */
using Newtonsoft.Json.Linq;

namespace Dorlavex.Controllers.API.Rebates
{
    public class QueryRequest
    {
        public string Query { get; set; }
        public JObject Variables { get; set; }
    }
}
