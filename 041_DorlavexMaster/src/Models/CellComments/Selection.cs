/*
 * Immutable record naming a dimension, property and value; equal when all three match.
 */
namespace Dorlavex.Master.Models.CellComments
{
    public record Selection(string Dimension, string Property, string Value);
}
