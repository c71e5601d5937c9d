/*
 * Leaf text written to the query exactly as held, with no padding or quoting. The object
 * constructor stores the ToString of its argument, so numbers become their text. Equality is an
 * ordinal string comparison, and the hash comes from the same string, so the two stay consistent.
 */
using System.Collections.Generic;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments
{
    internal class StringContent : IQueryFragment
    {
        public static readonly IQueryFragment Empty = new StringContent(string.Empty);
        internal StringContent(string content) => Content = content;
        internal StringContent(object content) => Content = content.ToString();
        internal string Content { get; }
        public void Accept(IQueryShardCollector collector) => collector.Visit(this);

        public override bool Equals(object obj)
        {
            return obj is StringContent content &&
                   Content == content.Content;
        }

        public override int GetHashCode()
        {
            return 1997410482 + EqualityComparer<string>.Default.GetHashCode(Content);
        }
    }
}
