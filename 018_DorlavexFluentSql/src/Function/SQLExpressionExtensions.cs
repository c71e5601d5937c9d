/*
 * Fluent extension methods that wrap a SQLExpression in conversion, aggregate, math, date, offset
 * and miscellaneous function nodes, each by calling the matching constructor with the receiver as
 * its first argument. Nothing is evaluated here; each call returns a new node, so calls chain, as
 * in price.Sum(). Conversion overloads funnel typed style enums into one int style code, and
 * optional inputs travel as Maybe values. Plain aggregates come back as
 * WindowableAggregateFunction, while their Distinct forms, ApproxCountDistinct, ChecksumAgg and
 * Grouping come back as SQLExpression, so only the former expose that type's members to the
 * caller.
 */
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
	public static partial class SQLExpressionExtensions
	{
		#region Conversion

		/// <summary>
		/// CastAs and TryCastAs differ only in the node class they build; the data type object is
		/// handed over as given.
		/// </summary>
		public static SQLExpression CastAs(this SQLExpression expression, IDataType dataType) => new CastFunction(expression, dataType);

		public static SQLExpression TryCastAs(this SQLExpression expression, IDataType dataType) => new TryCastFunction(expression, dataType);

		/// <summary>
		/// Without a style, the two-argument constructor is used; the overloads below add a style
		/// code.
		/// </summary>
		public static SQLExpression ConvertTo(this SQLExpression expression, IDataType dataType) => new ConvertFunction(expression, dataType);
		/// <summary>
		/// Maybe&lt;int&gt; carries a raw style number, through Maybe's implicit conversion from
		/// int, or Maybe.None for no style.
		/// </summary>
		public static SQLExpression ConvertTo(this SQLExpression expression, IDataType dataType, Maybe<int> style) => new ConvertFunction(expression, dataType, style);
		/// <summary>
		/// Each enum overload casts its style to int, so it passes the same numeric value that the
		/// Maybe&lt;int&gt; overload would carry for that style; the enums add type checking only,
		/// and nothing here matches a style enum to the data type.
		/// </summary>
		public static SQLExpression ConvertTo(this SQLExpression expression, IDataType dataType, DateTimeDataStyle style) => new ConvertFunction(expression, dataType, (int)style);
		public static SQLExpression ConvertTo(this SQLExpression expression, IDataType dataType, BitDataStyle style) => new ConvertFunction(expression, dataType, (int)style);
		public static SQLExpression ConvertTo(this SQLExpression expression, IDataType dataType, FloatDataStyle style) => new ConvertFunction(expression, dataType, (int)style);
		public static SQLExpression ConvertTo(this SQLExpression expression, IDataType dataType, MoneyDataStyle style) => new ConvertFunction(expression, dataType, (int)style);

		/// <summary>
		/// Mirrors ConvertTo overload for overload, but builds TryConvertFunction nodes.
		/// </summary>
		public static SQLExpression TryConvertTo(this SQLExpression expression, IDataType dataType) => new TryConvertFunction(expression, dataType);
		public static SQLExpression TryConvertTo(this SQLExpression expression, IDataType dataType, Maybe<int> style) => new TryConvertFunction(expression, dataType, style);
		public static SQLExpression TryConvertTo(this SQLExpression expression, IDataType dataType, DateTimeDataStyle style) => new TryConvertFunction(expression, dataType, (int)style);
		public static SQLExpression TryConvertTo(this SQLExpression expression, IDataType dataType, BitDataStyle style) => new TryConvertFunction(expression, dataType, (int)style);
		public static SQLExpression TryConvertTo(this SQLExpression expression, IDataType dataType, FloatDataStyle style) => new TryConvertFunction(expression, dataType, (int)style);
		public static SQLExpression TryConvertTo(this SQLExpression expression, IDataType dataType, MoneyDataStyle style) => new TryConvertFunction(expression, dataType, (int)style);

		/// <summary>
		/// culture defaults to null and is passed through; Parse and TryParse differ only in the
		/// node class they build.
		/// </summary>
		public static SQLExpression Parse(this SQLExpression expression, IDataType dataType, string culture=null) => new ParseFunction(expression, dataType, culture);

		public static SQLExpression TryParse(this SQLExpression expression, IDataType dataType, string culture = null) => new TryParseFunction(expression, dataType, culture);

		#endregion Conversion

		#region AggregateFunctions

		public static SQLExpression ApproxCountDistinct(this SQLExpression expression) => new ApproxCountDistinctFunction(expression);

		/// <summary>
		/// Returned as WindowableAggregateFunction rather than SQLExpression, so the caller keeps
		/// that type's members for further chaining; the same holds for Count, CountBig, Min, Max,
		/// StDev, StDevP, Sum, Var and VarP.
		/// </summary>
		public static WindowableAggregateFunction Avg(this SQLExpression expression) => new AvgFunction(expression);

		/// <summary>
		/// Distinct variants get their own node classes and are typed as plain SQLExpression.
		/// </summary>
		public static SQLExpression AvgDistinct(this SQLExpression expression) => new AvgDistinctFunction(expression);

		/// <summary>
		/// One node class serves both forms: the bool argument is false here and true in
		/// ChecksumAggDistinct.
		/// </summary>
		public static SQLExpression ChecksumAgg(this SQLExpression expression) => new ChecksumAggFunction(expression, false);

		public static SQLExpression ChecksumAggDistinct(this SQLExpression expression) => new ChecksumAggFunction(expression, true);

		public static WindowableAggregateFunction Count(this SQLExpression expression) => new CountFunction(expression);

		public static SQLExpression CountDistinct(this SQLExpression expression) => new CountDistinctFunction(expression);

		public static WindowableAggregateFunction CountBig(this SQLExpression expression) => new CountBigFunction(expression);

		public static SQLExpression CountBigDistinct(this SQLExpression expression) => new CountBigDistinctFunction(expression);

		public static SQLExpression Grouping(this SQLExpression expression) => new GroupingFunction(expression);

		public static WindowableAggregateFunction Min(this SQLExpression expression) => new MinFunction(expression);

		public static SQLExpression MinDistinct(this SQLExpression expression) => new MinDistinctFunction(expression);

		public static WindowableAggregateFunction Max(this SQLExpression expression) => new MaxFunction(expression);

		public static SQLExpression MaxDistinct(this SQLExpression expression) => new MaxDistinctFunction(expression);

		public static WindowableAggregateFunction StDev(this SQLExpression expression) => new StDevFunction(expression);

		public static SQLExpression StDevDistinct(this SQLExpression expression) => new StDevDistinctFunction(expression);

		public static WindowableAggregateFunction StDevP(this SQLExpression expression) => new StDevPFunction(expression);

		public static SQLExpression StDevPDistinct(this SQLExpression expression) => new StDevPDistinctFunction(expression);

		public static WindowableAggregateFunction Sum(this SQLExpression expression) => new SumFunction(expression);

		public static SQLExpression SumDistinct(this SQLExpression expression) => new SumDistinctFunction(expression);

		public static WindowableAggregateFunction Var(this SQLExpression expression) => new VarFunction(expression);

		public static SQLExpression VarDistinct(this SQLExpression expression) => new VarDistinctFunction(expression);

		public static WindowableAggregateFunction VarP(this SQLExpression expression) => new VarPFunction(expression);

		public static SQLExpression VarPDistinct(this SQLExpression expression) => new VarPDistinctFunction(expression);

		#endregion AggregateFunctions

		#region MathFunctions

		public static SQLExpression Abs(this SQLExpression expression) => new AbsFunction(expression);

		public static SQLExpression Acos(this SQLExpression expression) => new AcosFunction(expression);

		public static SQLExpression Asin(this SQLExpression expression) => new AsinFunction(expression);

		public static SQLExpression Atan(this SQLExpression expression) => new AtanFunction(expression);

		public static SQLExpression Ceiling(this SQLExpression expression) => new CeilingFunction(expression);

		public static SQLExpression Cos(this SQLExpression expression) => new CosFunction(expression);

		public static SQLExpression Cot(this SQLExpression expression) => new CotFunction(expression);

		public static SQLExpression Degrees(this SQLExpression expression) => new DegreesFunction(expression);

		public static SQLExpression Exp(this SQLExpression expression) => new ExpFunction(expression);

		public static SQLExpression Floor(this SQLExpression expression) => new FloorFunction(expression);

		/// <summary>
		/// The single-argument form uses LogFunction's one-argument constructor; the overload below
		/// also passes a base as a Maybe, which can be None.
		/// </summary>
		public static SQLExpression Log(this SQLExpression expression) => new LogFunction(expression);
		public static SQLExpression Log(this SQLExpression expression, Maybe<SQLExpression> logBase) => new LogFunction(expression, logBase);

		public static SQLExpression Log10(this SQLExpression expression) => new Log10Function(expression);

		public static SQLExpression Power(this SQLExpression expression, SQLExpression power) => new PowerFunction(expression, power);

		public static SQLExpression Radians(this SQLExpression expression) => new RadiansFunction(expression);

		/// <summary>
		/// truncate is passed only by the three-argument overload; otherwise RoundFunction's
		/// two-argument constructor is used.
		/// </summary>
		public static SQLExpression Round(this SQLExpression expression, SQLExpression length) => new RoundFunction(expression, length);
		public static SQLExpression Round(this SQLExpression expression, SQLExpression length, bool truncate) => new RoundFunction(expression, length, truncate);

		public static SQLExpression Sign(this SQLExpression expression) => new SignFunction(expression);

		public static SQLExpression Sin(this SQLExpression expression) => new SinFunction(expression);

		public static SQLExpression Sqrt(this SQLExpression expression) => new SqrtFunction(expression);

		public static SQLExpression Square(this SQLExpression expression) => new SquareFunction(expression);

		public static SQLExpression Tan(this SQLExpression expression) => new TanFunction(expression);

		#endregion MathFunctions

		#region DateFunctions

		public static SQLExpression DateName(this SQLExpression expression, DatePart datePart) => new DateNameFunction(expression, datePart);
		public static SQLExpression DatePart(this SQLExpression expression, DatePart datePart) => new DatePartFunction(expression, datePart);

		public static SQLExpression Day(this SQLExpression expression) => new DayFunction(expression);
		public static SQLExpression Month(this SQLExpression expression) => new MonthFunction(expression);
		public static SQLExpression Year(this SQLExpression expression) => new YearFunction(expression);

		/// <summary>
		/// Arguments reach the node in the order date, part, interval.
		/// </summary>
		public static SQLExpression DateAdd(this SQLExpression expression, DatePart datePart, SQLExpression interval) => new DateAddFunction(expression, datePart, interval);

		/// <summary>
		/// Without an origin, the non-generic Maybe.None is passed, which
		/// CSharpFunctionalExtensions converts implicitly to a typed Maybe; the overload below puts
		/// the origin expression in the same slot.
		/// </summary>
		public static SQLExpression DateBucket(this SQLExpression expression, DatePart datePart, int number) => new DateBucketFunction(expression, datePart, number, Maybe.None);
		public static SQLExpression DateBucket(this SQLExpression expression, DatePart datePart, int number, SQLExpression origin) => new DateBucketFunction(expression, datePart, number, origin);

		/// <summary>
		/// The receiver is the start date and endDateExpression the end, so start.DateDiff(part,
		/// end) keeps the constructor's start, part, end order.
		/// </summary>
		public static SQLExpression DateDiff(this SQLExpression expression, DatePart datePart, SQLExpression endDateExpression)=> new DateDiffFunction(expression, datePart, endDateExpression);

		/// <summary>
		/// Same argument order as DateDiff, but builds a DateDiffBigFunction node.
		/// </summary>
		public static SQLExpression DateDiffBig(this SQLExpression expression, DatePart datePart, SQLExpression endDateExpression) => new DateDiffBigFunction(expression, datePart, endDateExpression);

		public static SQLExpression DateTrunc(this SQLExpression expression, DatePart datePart) => new DateTruncFunction(expression, datePart);

		/// <summary>
		/// Same Maybe.None pattern as DateBucket: the one-argument form leaves the month offset
		/// absent.
		/// </summary>
		public static SQLExpression EOMonth(this SQLExpression expression) => new EOMonthFunction(expression, Maybe.None);
		public static SQLExpression EOMonth(this SQLExpression expression, Maybe<SQLExpression> monthToAddExpression) => new EOMonthFunction(expression, monthToAddExpression);
		#endregion DateFunctions

		#region OffsetTypeAndFunctions

		/// <summary>
		/// Both offset functions take the offset as an expression and pass the receiver first.
		/// </summary>
		public static SQLExpression SwitchOffset(this SQLExpression expression, SQLExpression offset) => new SwitchOffsetFunction(expression, offset);
		public static SQLExpression ToDateTimeOffset(this SQLExpression expression, SQLExpression offset) => new ToDateTimeOffsetFunction(expression, offset);

		#endregion OffsetTypeAndFunctions

		#region MiscCommandFunctions

		public static SQLExpression IsDate(this SQLExpression expression) => new IsDateFunction(expression);
		/// <summary>
		/// The time zone name is a plain string, not an expression, so it is fixed when the node is
		/// built.
		/// </summary>
		public static SQLExpression AtTimeZone(this SQLExpression expression, string timeZoneName) => new AtTimeZoneFunction(expression, timeZoneName);

		/// <summary>
		/// objectPiece is an int passed straight through, with no range check here.
		/// </summary>
		public static SQLExpression ParseName(this SQLExpression expression, int objectPiece) => new ParseNameFunction(expression, objectPiece);

		#endregion MiscCommandFunctions
	}
}
