// Stand-in for Swashbuckle.Core: one documented response of an operation.
namespace Swashbuckle.Swagger
{
    public class Response
    {
        public string description;

        public Schema schema;

        public object examples;
    }
}
