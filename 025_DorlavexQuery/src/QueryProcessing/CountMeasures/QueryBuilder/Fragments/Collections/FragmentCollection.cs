/*
 * Holds an ordered list of query fragments and the delimiter that goes between them. It is itself
 * a fragment, so collections can nest inside other collections and are handed to an
 * IQueryShardCollector through Accept. Constructors fix the delimiter, with a comma as the
 * default. The builder methods add fragments at the end or the front and return the same instance,
 * so calls can be chained.
 */
using System;
using System.Collections.Generic;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.Collections
{
    using Expressions;
    using Shared.Extensions;

    internal class FragmentCollection : IQueryFragment
    {
        #region Constants

        /// <summary>
        /// Used by the constructors that take no delimiter argument.
        /// </summary>
        private const string DEFAULT_DELIMITER = ",";

        #endregion

        #region Constructors

        internal FragmentCollection()
        {
            this.Delimiter = DEFAULT_DELIMITER;
        }

        internal FragmentCollection(IEnumerable<IQueryFragment> fragments)
        {
            this.Fragments.AddMany(fragments);
            this.Delimiter = DEFAULT_DELIMITER;
        }

        internal FragmentCollection(params IQueryFragment[] fragments)
        {
            this.Fragments.AddMany(fragments);
            this.Delimiter = DEFAULT_DELIMITER;
        }

        internal FragmentCollection(string delimiter, params IQueryFragment[] fragments)
        {
            this.Delimiter = delimiter;
            this.Fragments.AddMany(fragments);
        }

        protected FragmentCollection(string delimiter)
        {
            this.Delimiter = delimiter;
        }

        protected FragmentCollection(IEnumerable<IQueryFragment> fragments, string delimiter)
        {
            this.Fragments.AddMany(fragments);
            this.Delimiter = delimiter;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Created once per instance and never replaced, so Append, Prepend and AddAll all change
        /// this same list in order.
        /// </summary>
        internal IList<IQueryFragment> Fragments { get; } = new List<IQueryFragment>();
        internal string Delimiter { get; }

        #endregion

        #region IQueryFragment Members

        public void Accept(IQueryShardCollector collector) => collector.Visit(this);
        #endregion
        
        #region Action methods
        public void AddAll(FragmentCollection otherCollection)
        {
            this.Fragments.AddMany(otherCollection.Fragments);
        }

        /// <summary>
        /// Wraps the other collection in a BracketedExpression and appends that as one fragment, so
        /// its items stay grouped instead of merging into this list.
        /// </summary>
        public void EmbedExpression(FragmentCollection toEmbed) => this.Append(new BracketedExpression(toEmbed));
        #endregion

        #region Builder methods
        public FragmentCollection Append(IQueryFragment fragment)
        {
            this.Fragments.Add(fragment);
            return this;
        }

        public FragmentCollection Append(params IQueryFragment[] fragments)
        {
            this.Fragments.AddMany(fragments);
            return this;
        }
        /// <summary>
        /// Inserts at index 0, ahead of all fragments already present.
        /// </summary>
        public FragmentCollection Prepend(IQueryFragment fragment)
        {
            this.Fragments.Insert(0, fragment);
            return this;
        }
        #endregion
    }
}
