/*
 * Base for anything that can serve as a whole query, such as a select or a set combination of
 * queries. Each set operator wraps this query and the other in a SetExpression and returns it as a
 * successful result. The overloads that take a result Bind on it, so a failed right-hand query is
 * returned as is instead of being combined. Exists and NotExists turn the query into a predicate,
 * and ToSQLOrError ends its text with a semicolon.
 */
using System;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression.Operations;
using Dorlavex.FluentSql.Expression.Set;
using Dorlavex.FluentSql.Functional;

namespace Dorlavex.FluentSql.Query
{
	public abstract class QueryExpression : SelectListExpression
	{
		public abstract string SubQueryPrefix { get; }
		public abstract string SubQuerySuffix { get; }

		public IResult<QueryExpression, Error> Union(QueryExpression queryExpression)
		{
			// This query becomes the left operand and the argument the right, so a.Union(b) keeps
			// a first.
			return Result.Success<QueryExpression, Error>(new SetExpression(this, SetOperator.Union, queryExpression));
		}

		public IResult<QueryExpression, Error> Union<T>(IResult<T, Error> queryExpression) where T : QueryExpression
		{
			// this.Union runs only when the incoming result is a success; the same pattern holds
			// for the other result overloads.
			return queryExpression.Bind(qe => this.Union(qe));
		}

		public IResult<QueryExpression, Error> UnionAll(QueryExpression queryExpression)
		{
			return Result.Success<QueryExpression, Error>(new SetExpression(this, SetOperator.UnionAll, queryExpression));
		}

		public IResult<QueryExpression, Error> UnionAll<T>(IResult<T, Error> queryExpression) where T : QueryExpression
		{
			return queryExpression.Bind(qe => this.UnionAll(qe));
		}

		public IResult<QueryExpression, Error> Except(QueryExpression queryExpression)
		{
			return Result.Success<QueryExpression, Error>(new SetExpression(this, SetOperator.Except, queryExpression));
		}

		public IResult<QueryExpression, Error> Except<T>(IResult<T, Error> queryExpression) where T : QueryExpression
		{
			return queryExpression.Bind(qe => this.Except(qe));
		}

		public IResult<QueryExpression, Error> Intersect(QueryExpression queryExpression)
		{
			return Result.Success<QueryExpression, Error>(new SetExpression(this, SetOperator.Intersect, queryExpression));
		}

		public IResult<QueryExpression, Error> Intersect<T>(IResult<T, Error> queryExpression) where T : QueryExpression
		{
			return queryExpression.Bind(qe => this.Intersect(qe));
		}

		public Predicate Exists()
		{
			// Exists and NotExists differ only in the flag passed to ExistsExpression: true here,
			// false below.
			return new ExistsExpression(this, true);
		}

		public Predicate NotExists()
		{
			return new ExistsExpression(this, false);
		}

		public virtual string ToSQLOrError()
		{
			// The base version appends ";" to the SQL, so "SELECT 1" becomes "SELECT 1;"; it is
			// virtual so subclasses can return other text.
			return this.SQL + ";";
		}
	}
}
