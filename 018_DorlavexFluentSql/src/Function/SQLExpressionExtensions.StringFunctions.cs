/*
 * Fluent extension methods that turn a SQLExpression into a string-function node by constructing
 * the matching function object, so calls chain like name.Trim().Upper(). Nothing is rendered or
 * validated here; each method only builds a node. Optional inputs travel as Maybe values, and some
 * overloads accept plain strings beside expressions. The receiver usually becomes the first
 * constructor argument, but CharIndex and ConcatWS reorder or regroup their inputs.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;
using System;
using System.Linq;

namespace Dorlavex.FluentSql.Function
{
	public static partial class SQLExpressionExtensions
	{
		#region StringFunctions

		public static SQLExpression Ascii(this SQLExpression expression) => new AsciiFunction(expression);

		public static SQLExpression Char(this SQLExpression expression) => new CharFunction(expression);

		/// <summary>
		/// The receiver is the string searched in, yet it reaches the constructor second because
		/// findExpression comes first, so a.CharIndex(b) builds a node with arguments (b, a);
		/// Maybe&lt;SQLExpression&gt;.None marks the start position as absent.
		/// </summary>
		public static SQLExpression CharIndex(this SQLExpression searchExpression, SQLExpression findExpression) 
			=> new CharIndexFunction(findExpression, searchExpression, Maybe<SQLExpression>.None);

		/// <summary>
		/// Same argument order as above, with the start given as a Maybe&lt;int&gt; for a literal
		/// position instead of an expression.
		/// </summary>
		public static SQLExpression CharIndex(this SQLExpression searchExpression, SQLExpression findExpression, Maybe<int> start) 
			=> new CharIndexFunction(findExpression, searchExpression, start);

		public static SQLExpression CharIndex(this SQLExpression searchExpression, SQLExpression findExpression, Maybe<SQLExpression> start)
			=> new CharIndexFunction(findExpression, searchExpression, start);

		/// <summary>
		/// Extends an array rather than a single expression, so the call reads as new[] { a, b
		/// }.Concat(); the array is passed on as it is.
		/// </summary>
		public static SQLExpression Concat(this SQLExpression[] expressions)
			=> new ConcatFunction(expressions);

		/// <summary>
		/// The receiver goes first and the strings follow it, so a.ConcatWS(", ", "x", "y") yields
		/// the arguments a, "x", "y" with ", " as separator; with an empty params list only the
		/// receiver is passed. The (SQLExpression) cast compiles only because a conversion from
		/// string is declared on SQLExpression or one of its bases.
		/// </summary>
		public static SQLExpression ConcatWS(this SQLExpression expression,
			string separatorExpression,
			params string[] expressions)
			=> new ConcatWSFunction(separatorExpression, new[] { expression }.Concat(expressions.Select(expr => (SQLExpression)expr)).ToArray());

		/// <summary>
		/// Same layout with expression arguments; the separator itself may be any expression, and
		/// with no extra arguments only the receiver reaches the node.
		/// </summary>
		public static SQLExpression ConcatWS(this SQLExpression expression,
			SQLExpression separatorExpression,
			params SQLExpression[] expressions)
			=> new ConcatWSFunction(separatorExpression, new[] { expression }.Concat(expressions).ToArray());

		public static SQLExpression Difference(this SQLExpression expression1, string expression2)
			=> new DifferenceFunction(expression1, expression2);

		public static SQLExpression Difference(this SQLExpression expression1, SQLExpression expression2)
			=> new DifferenceFunction(expression1, expression2);

		/// <summary>
		/// culture defaults to null and is passed through unchanged.
		/// </summary>
		public static SQLExpression Format(this SQLExpression expression, string format, string culture=null) 
			=> new FormatFunction(expression, format, culture);

		public static SQLExpression Left(this SQLExpression expression, SQLExpression characters)
			=> new LeftFunction(expression, characters);

		public static SQLExpression Len(this SQLExpression expression) => new LenFunction(expression);

		public static SQLExpression Lower(this SQLExpression expression) => new LowerFunction(expression);

		public static SQLExpression LTrim(this SQLExpression expression) => new LTrimFunction(expression);

		public static SQLExpression NChar(this SQLExpression expression) => new NCharFunction(expression);

		public static SQLExpression PatIndex(this SQLExpression expression, string pattern)
			=> new PatIndexFunction(expression, pattern);

		public static SQLExpression Replace_SQL(this SQLExpression expression, SQLExpression pattern, SQLExpression replacement)
			=> new ReplaceFunction(expression, pattern, replacement);

		public static SQLExpression Replicate(this SQLExpression expression, SQLExpression repeats)
			=> new ReplicateFunction(expression, repeats);

		public static SQLExpression Reverse(this SQLExpression expression) => new ReverseFunction(expression);

		public static SQLExpression Right(this SQLExpression expression, SQLExpression characters)
			=> new RightFunction(expression, characters);

		public static SQLExpression RTrim(this SQLExpression expression) => new RTrimFunction(expression);

		public static SQLExpression Soundex(this SQLExpression expression) => new SoundexFunction(expression);

		public static SQLExpression Space(this SQLExpression expression) => new SpaceFunction(expression);

		/// <summary>
		/// Length and decimal places are independent Maybe values passed through untouched, so
		/// either can be None without the other.
		/// </summary>
		public static SQLExpression Str(this SQLExpression expression, Maybe<SQLExpression> length, Maybe<SQLExpression> decimalPlaces) => new StrFunction(expression, length, decimalPlaces);

		public static SQLExpression Stuff(this SQLExpression expression, SQLExpression start, SQLExpression length, string replacement)
			=> new StuffFunction(expression, start, length, replacement);

		public static SQLExpression Substring_SQL(this SQLExpression expression, SQLExpression start, SQLExpression length)
			=> new SubstringFunction(expression, start, length);

		public static SQLExpression Translate(this SQLExpression expression, string characters, string translations)
			=> new TranslateFunction(expression, characters, translations);

		public static SQLExpression Trim(this SQLExpression expression) => new TrimFunction(expression);

		public static SQLExpression Unicode(this SQLExpression expression) => new UnicodeFunction(expression);

		public static SQLExpression Upper(this SQLExpression expression) => new UpperFunction(expression);

		#endregion StringFunctions
	}
}
