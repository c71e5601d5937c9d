/*
 * Window method that always renders ROW_NUMBER() and stores no state.
 */
namespace Dorlavex.FluentSql.Function
{
    internal class RowNumberMethod : WindowMethod
    {
        public override string SQL => "ROW_NUMBER()";
    }
}
