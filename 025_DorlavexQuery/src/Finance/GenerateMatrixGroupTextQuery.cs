/*
 * Input to the matrix caption handler: a group code and its query.
 */
using Dorlavex.QueryModels;
using Shared.CQS;

namespace Dorlavex.Query.Finance
{
    public class GenerateMatrixGroupTextQuery : IQuery<string>
    {
        public string Code { get; set; }
        public QueryXml QueryXml { get; set; }
    }
}
