/*
 * Holds the result of a transform column test: an ID with the transformed column name and
 * expression.
 */
namespace Dorlavex.Master.Databases.Design
{
    public class TransformColumnTestResponseDto
    {
        public int ID { get; set; }
        public string TransformedColumnName { get; set; }
        public string TransformedColumnExpression { get; set; }
    }
}
