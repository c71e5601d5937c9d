/*
 * Lets With be chained straight after Index.On by binding that result to IndexDefinition.With.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Functional;

namespace Dorlavex.FluentSql.DataDefinition
{
	public static class IndexDefinitionResultExtensions
	{
		public static IResult<IndexWithOptions, Error> With(this IResult<IndexDefinition, Error> result, params IndexOption[] options) => result.Bind(r => r.With(options));
	}
}
