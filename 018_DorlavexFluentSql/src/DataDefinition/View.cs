/*
 * Fluent builder for a CREATE VIEW statement. Factories turn schema and name strings into
 * identifiers. Each With call yields a new View holding one more attribute. As attaches a select
 * statement and returns the finished ViewDefinition as a result. The builder itself always passes
 * no select statement to its base.
 */
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Functional;
using Dorlavex.FluentSql.Query;

namespace Dorlavex.FluentSql.DataDefinition
{
	/// <summary>
	/// To go from SQL > C# https://docs.microsoft.com/en-us/sql/relational-databases/scripting/generate-scripts-for-an-object-sql-server-management-studio
	/// Tools > Options > SQL Server Object Explorer > Scripting > List of objects of same type in a single script
	/// </summary>
	public class View : ViewDefinitionCore
	{
		public static View Create(string schema, string name)
			=> new View(
				Identifier.CreateOptional(s => !string.IsNullOrEmpty(s), schema).Value, 
				Identifier.Create(name).Value, 
				new List<ViewAttribute>()
			);

		public static View Create(string name)
			=> Create("", name);

		internal View(
			Maybe<Identifier> schema,
			Identifier name, 
			IEnumerable<ViewAttribute> attributes)
				: base(schema, name, attributes, Maybe.None)
		{
		}

		public View WithEncryption()
			=> WithAttribute(ViewAttribute.EncryptionAttribute);
		
		public View WithSchemaBinding()
			=> WithAttribute(ViewAttribute.SchemaBindingAttribute);
		
		public View WithViewMetadata()
			=> WithAttribute(ViewAttribute.ViewMetadataAttribute);

		/// <summary>
		/// Attributes are matched by their SQL text, so calling WithSchemaBinding twice still keeps
		/// a single SCHEMABINDING entry.
		/// </summary>
		private View WithAttribute(ViewAttribute attribute) => new View(
			_schema,
			_name,
			_viewAttributes.Any(a => a.SQL == attribute.SQL) ? _viewAttributes : _viewAttributes.With(attribute)
		);

		/// <summary>
		/// The cast uses the library's value-to-result conversion, so this always produces a
		/// success; nothing is validated here.
		/// </summary>
		public IResult<ViewDefinition, Error> As(SelectStatementCore selectStatement)
			=> (Result<ViewDefinition, Error>)new ViewDefinition(
				_schema,
				_name,
				_viewAttributes,
				selectStatement
			);

		/// <summary>
		/// A failed select-statement result passes through Bind with its error intact; only a
		/// success reaches the other As.
		/// </summary>
		public IResult<ViewDefinition, Error> As<T>(IResult<T, Error> selectStatement)
			where T : SelectStatementCore
			=> selectStatement.Bind(s => As(s));
	}
}
