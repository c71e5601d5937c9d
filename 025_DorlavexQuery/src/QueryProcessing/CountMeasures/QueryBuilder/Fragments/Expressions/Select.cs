/*
 * Wraps a select list as " select " followed by the list, through GenericExpression. The factory
 * methods and the fragment constructor all end in SetExpression. The parameterless constructor
 * leaves Expression null until SetExpression runs, and Accept needs it set.
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Expressions
{
    internal class Select : IQueryFragment
    {
        public static Select ForExpression(IQueryFragment expression)
        {
            var select = new Select();
            select.SetExpression(expression);
            return select;
        }

        /// <summary>
        /// Raw SQL goes through QueryPart and gains a space on each side, so GetSelectStar renders
        /// as select then a padded *.
        /// </summary>
        public static Select ForExpression(string rawSql)
        {
            var select = new Select();
            select.SetExpression(new QueryPart(rawSql));
            return select;
        }

        public static Select GetSelectStar()
        {
            return ForExpression("*");
        }

        internal IQueryFragment Expression { get; set; }

        public Select() { }

        public Select(IQueryFragment expression)
        {
            SetExpression(expression);
        }

        public void Accept(IQueryShardCollector collector)
        {
            Expression.Accept(collector);
        }

        public void SetExpression(IQueryFragment expression) => Expression = new GenericExpression("select", expression);
    }
}
