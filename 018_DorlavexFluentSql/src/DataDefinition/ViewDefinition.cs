/*
 * Models a CREATE VIEW statement. ViewAttribute renders a single WITH keyword. ViewDefinitionCore
 * joins the qualified name, attributes and select text into SQL, and for tree walks it yields
 * schema, name, attributes and select, in that order. A result extension renders a failed build as
 * an SQL comment line instead of throwing.
 */
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;
using Dorlavex.FluentSql.Functional;
using Dorlavex.FluentSql.Query;

namespace Dorlavex.FluentSql.DataDefinition
{
	public class ViewAttribute : ISQLElement
	{
		protected readonly string _attributeName;

		internal static ViewAttribute EncryptionAttribute => new ViewAttribute("ENCRYPTION");
		internal static ViewAttribute ViewMetadataAttribute => new ViewAttribute("VIEW_METADATA");
		internal static ViewAttribute SchemaBindingAttribute => new ViewAttribute("SCHEMABINDING");

		internal ViewAttribute(string attributeName)
		{
			_attributeName = attributeName;
		}

		/// <summary>
		/// A null attribute name renders as empty text rather than failing.
		/// </summary>
		public virtual string SQL => _attributeName ?? "";

		public virtual IEnumerable<ISQLElement> Children => Enumerable.Empty<ISQLElement>();
	}

	public abstract partial class ViewDefinitionCore : ISQLElement
	{
		/// <summary>
		/// Choose drops the empty Maybe. With schema dbo and name Orders this gives "dbo.Orders";
		/// with no schema it gives just "Orders".
		/// </summary>
		internal string QualifiedName =>
			string.Join(".", new List<Maybe<string>>
			{
				_schema.Map(s => $"{s}"),
				_name.ToString()
			}.Choose()) ?? "";

		/// <summary>
		/// Lines are joined by a space plus CRLF. The WITH line is omitted when there are no
		/// attributes. A missing select drops its line too, leaving the SQL ending at "AS".
		/// Example: "CREATE VIEW dbo.V \r\nWITH SCHEMABINDING ENCRYPTION \r\nAS \r\nSELECT ...".
		/// </summary>
		public string SQL => string.Join(" \r\n", new List<Maybe<string>>
		{
			$"CREATE VIEW {QualifiedName}",
			_viewAttributes.Any()
				? "WITH " + string.Join(" ", _viewAttributes.Select(a => a.SQL))
				: Maybe<string>.None,
			"AS",
			_selectStatement.Map(s => s.SQL)
		}.Choose()) ?? "";

		protected readonly Maybe<Identifier> _schema;
		protected readonly Identifier _name;
		protected readonly List<ViewAttribute> _viewAttributes;
		protected readonly Maybe<SelectStatementCore> _selectStatement;

		internal static Error SelectStatementMustExist
			=> new Error("Create view statement must have a select expression.");

		protected ViewDefinitionCore(
			Maybe<Identifier> schema,
			Identifier name,
			IEnumerable<ViewAttribute> viewAttributes,
			Maybe<SelectStatementCore> selectStatement) 
		{
			_schema = schema;
			_name = name;
			// ToList copies the attributes, so later changes to the caller's sequence don't alter
			// this definition.
			_viewAttributes = viewAttributes.ToList();
			_selectStatement = selectStatement;
		}

		public override string ToString() => ToSQLOrError();

		/// <summary>
		/// Absent optional parts are skipped rather than yielded as placeholders, so analysers only
		/// ever see real elements.
		/// </summary>
		public IEnumerable<ISQLElement> Children
		{
			get
			{
				if (_schema.HasValue)
					yield return _schema.Value;
				yield return _name;

				foreach (var viewAttribute in _viewAttributes)
					yield return viewAttribute;

				if (_selectStatement.HasValue)
					yield return _selectStatement.Value;
			}
		}
	}

	public class ViewDefinition : ViewDefinitionCore
	{
		public ViewDefinition(
			Maybe<Identifier> schema,
			Identifier name,
			IEnumerable<ViewAttribute> viewAttributes,
			Maybe<SelectStatementCore> selectStatement)
			: base(schema, name, viewAttributes, selectStatement)
		{
		}
	}

	public static class ViewDefinitionResultExtensions
	{
		/// <summary>
		/// A failure renders as a line such as "-- SQL Error: Create view statement must have a
		/// select expression.".
		/// </summary>
		public static string ToSQLOrError<T>(this IResult<T, Error> result)
			where T : ViewDefinitionCore => result.IsSuccess
			? result.Value.ToSQLOrError()
			: $"-- SQL Error: {result.Error.Message}";
	}
}
