// Stand-in for Swashbuckle.Core: one operation (an HTTP method on a path) of a Swagger 2.0 document.
using System.Collections.Generic;

namespace Swashbuckle.Swagger
{
    public class Operation
    {
        public IList<string> tags;

        public string summary;

        public string operationId;

        public IList<string> consumes;

        public IList<string> produces;

        public IDictionary<string, Response> responses;
    }
}
