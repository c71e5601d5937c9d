/*
 * Extends RawColumnValueCheckInput with one more string, ifMatchExpression.
 */
namespace Dorlavex.Master.Models.Project
{
    public class CaseLine : RawColumnValueCheckInput
    {
        public string ifMatchExpression { get; set; }
    }
}
