/*
 * Extension methods that let a plain string stand for a column or expression and start a SQL
 * function call from it. The conversion functions (CastAs, TryCastAs, ConvertTo, TryConvertTo,
 * Parse, TryParse) cast the string explicitly to Identifier and delegate to the Identifier method
 * of the same shape. Every other method builds a function object directly, with the string passed
 * to a constructor that takes SQLExpression. Overloads that leave out an optional SQL argument
 * pass Maybe None in its place. Each call returns an expression object for further composition,
 * not finished text.
 */
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression;

namespace Dorlavex.FluentSql.Function
{
    public static class StringExtensions
    {
        /// <summary>
        /// The explicit cast to Identifier is what reaches the conversion methods. Every conversion
        /// overload below uses the same cast, so the string is handled the same way whichever form
        /// is chosen.
        /// </summary>
        public static SQLExpression CastAs(this string expression, IDataType dataType) =>
            ((Identifier) expression).CastAs(dataType);

        public static SQLExpression TryCastAs(this string expression, IDataType dataType) =>
            ((Identifier) expression).TryCastAs(dataType);

        public static SQLExpression ConvertTo(this string expression, IDataType dataType) =>
            ((Identifier) expression).ConvertTo(dataType);

        /// <summary>
        /// The ConvertTo and TryConvertTo overloads differ only in the type of the style argument,
        /// which is handed unchanged to the matching Identifier overload. Maybe&lt;int&gt; takes a
        /// raw style code, and the enum overloads take a typed value instead.
        /// </summary>
        public static SQLExpression ConvertTo(this string expression, IDataType dataType,
            Maybe<int> style) =>
            ((Identifier) expression).ConvertTo(dataType, style);

        public static SQLExpression ConvertTo(this string expression, IDataType dataType,
            DateTimeDataStyle style) =>
            ((Identifier) expression).ConvertTo(dataType, style);

        public static SQLExpression ConvertTo(this string expression, IDataType dataType,
            BitDataStyle style) =>
            ((Identifier) expression).ConvertTo(dataType, style);

        public static SQLExpression ConvertTo(this string expression, IDataType dataType,
            FloatDataStyle style) =>
            ((Identifier) expression).ConvertTo(dataType, style);

        public static SQLExpression ConvertTo(this string expression, IDataType dataType,
            MoneyDataStyle style) =>
            ((Identifier) expression).ConvertTo(dataType, style);

        public static SQLExpression TryConvertTo(this string expression, IDataType dataType) =>
            ((Identifier) expression).TryConvertTo(dataType);

        public static SQLExpression TryConvertTo(this string expression, IDataType dataType,
            Maybe<int> style) =>
            ((Identifier) expression).TryConvertTo(dataType, style);

        public static SQLExpression TryConvertTo(this string expression, IDataType dataType,
            DateTimeDataStyle style) =>
            ((Identifier) expression).TryConvertTo(dataType, style);

        public static SQLExpression TryConvertTo(this string expression, IDataType dataType,
            BitDataStyle style) =>
            ((Identifier) expression).TryConvertTo(dataType, style);

        public static SQLExpression TryConvertTo(this string expression, IDataType dataType,
            FloatDataStyle style) =>
            ((Identifier) expression).TryConvertTo(dataType, style);

        public static SQLExpression TryConvertTo(this string expression, IDataType dataType,
            MoneyDataStyle style) =>
            ((Identifier) expression).TryConvertTo(dataType, style);

        /// <summary>
        /// Both Parse and TryParse pass null as the second argument. No overload in this class
        /// supplies a value for it.
        /// </summary>
        public static SQLExpression Parse(this string expression, IDataType dataType) =>
            ((Identifier) expression).Parse(dataType, null);

        public static SQLExpression TryParse(this string expression, IDataType dataType) =>
            ((Identifier) expression).TryParse(dataType, null);

        /// <summary>
        /// ApproxCountDistinct has no separate windowable form here and returns a plain
        /// SQLExpression.
        /// </summary>
        public static SQLExpression ApproxCountDistinct(this string expression)
            => new ApproxCountDistinctFunction(expression);

        /// <summary>
        /// The non-distinct aggregates return WindowableAggregateFunction, while their Distinct
        /// forms return only SQLExpression. Members specific to WindowableAggregateFunction are
        /// therefore reachable without a cast only from the non-distinct forms.
        /// </summary>
        public static WindowableAggregateFunction Avg(this string expression)
            => new AvgFunction(expression);

        public static SQLExpression AvgDistinct(this string expression)
            => new AvgDistinctFunction(expression);

        /// <summary>
        /// Both checksum variants share one class and differ only in the distinct flag. The other
        /// aggregates use a separate Distinct class instead.
        /// </summary>
        public static SQLExpression ChecksumAgg(this string expression)
            => new ChecksumAggFunction(expression, distinct: false);

        public static SQLExpression ChecksumAggDistinct(this string expression)
            => new ChecksumAggFunction(expression, distinct: true);

        public static WindowableAggregateFunction Count(this string expression)
            => new CountFunction(expression);

        public static SQLExpression CountDistinct(this string expression)
            => new CountDistinctFunction(expression);

        public static WindowableAggregateFunction CountBig(this string expression)
            => new CountBigFunction(expression);

        public static SQLExpression CountBigDistinct(this string expression)
            => new CountBigDistinctFunction(expression);

        /// <summary>
        /// Grouping returns a plain SQLExpression, so it has no windowable form here.
        /// </summary>
        public static SQLExpression Grouping(this string expression)
            => new GroupingFunction(expression);

        public static WindowableAggregateFunction Min(this string expression)
            => new MinFunction(expression);

        public static SQLExpression MinDistinct(this string expression)
            => new MinDistinctFunction(expression);

        public static WindowableAggregateFunction Max(this string expression)
            => new MaxFunction(expression);

        public static SQLExpression MaxDistinct(this string expression)
            => new MaxDistinctFunction(expression);

        public static WindowableAggregateFunction StDev(this string expression)
            => new StDevFunction(expression);

        public static SQLExpression StDevDistinct(this string expression)
            => new StDevDistinctFunction(expression);

        public static WindowableAggregateFunction StDevP(this string expression)
            => new StDevPFunction(expression);

        public static SQLExpression StDevPDistinct(this string expression)
            => new StDevPDistinctFunction(expression);

        public static WindowableAggregateFunction Sum(this string expression)
            => new SumFunction(expression);

        public static SQLExpression SumDistinct(this string expression)
            => new SumDistinctFunction(expression);

        public static WindowableAggregateFunction Var(this string expression)
            => new VarFunction(expression);

        public static SQLExpression VarDistinct(this string expression)
            => new VarDistinctFunction(expression);

        public static WindowableAggregateFunction VarP(this string expression)
            => new VarPFunction(expression);

        public static SQLExpression VarPDistinct(this string expression)
            => new VarPDistinctFunction(expression);

        /// <summary>
        /// Each one-argument math wrapper passes the string straight to its function's constructor,
        /// with no other arguments.
        /// </summary>
        public static SQLExpression Abs(this string expression) => new AbsFunction(expression);
        public static SQLExpression Acos(this string expression) => new AcosFunction(expression);
        public static SQLExpression Asin(this string expression) => new AsinFunction(expression);
        public static SQLExpression Atan(this string expression) => new AtanFunction(expression);
        public static SQLExpression Ceiling(this string expression) => new CeilingFunction(expression);
        public static SQLExpression Cos(this string expression) => new CosFunction(expression);
        public static SQLExpression Cot(this string expression) => new CotFunction(expression);

        public static SQLExpression Degrees(this string expression) =>
            new DegreesFunction(expression);

        public static SQLExpression Exp(this string expression) => new ExpFunction(expression);
        public static SQLExpression Floor(this string expression) => new FloorFunction(expression);
        public static SQLExpression Log(this string expression) => new LogFunction(expression);

        /// <summary>
        /// The base is optional. The one-argument Log above calls LogFunction's single-argument
        /// constructor instead of passing None.
        /// </summary>
        public static SQLExpression Log(this string expression, Maybe<SQLExpression> logBase) =>
            new LogFunction(expression, logBase);

        public static SQLExpression Log10(this string expression) => new Log10Function(expression);

        /// <summary>
        /// The exponent is an SQLExpression, so it can be a column or computed value and not only a
        /// constant.
        /// </summary>
        public static SQLExpression Power(this string expression, SQLExpression power) =>
            new PowerFunction(expression, power);

        public static SQLExpression Radians(this string expression) =>
            new RadiansFunction(expression);

        public static SQLExpression Round(this string expression, SQLExpression length)
            => new RoundFunction(expression, length);

        /// <summary>
        /// Only this overload passes the truncate flag. The two-argument form leaves it to
        /// RoundFunction's own constructor.
        /// </summary>
        public static SQLExpression Round(this string expression, SQLExpression length, bool truncate)
            => new RoundFunction(expression, length, truncate);

        public static SQLExpression Sign(this string expression) => new SignFunction(expression);
        public static SQLExpression Sin(this string expression) => new SinFunction(expression);
        public static SQLExpression Sqrt(this string expression) => new SqrtFunction(expression);
        public static SQLExpression Square(this string expression) => new SquareFunction(expression);
        public static SQLExpression Tan(this string expression) => new TanFunction(expression);
        public static SQLExpression DateName(this string expression, DatePart datePart) =>
            new DateNameFunction(expression, datePart);
        public static SQLExpression DatePart(this string expression, DatePart datePart) =>
            new DatePartFunction(expression, datePart);
        public static SQLExpression Day(this string expression) => new DayFunction(expression);
        public static SQLExpression Month(this string expression) => new MonthFunction(expression);
        public static SQLExpression Year(this string expression) => new YearFunction(expression);
        /// <summary>
        /// The receiver goes first to the constructor, ahead of the date part and the interval. The
        /// interval is an SQLExpression.
        /// </summary>
        public static SQLExpression DateAdd(this string expression, DatePart datePart, SQLExpression interval)
            =>
                new DateAddFunction(
                    expression,
                    datePart,
                    interval);

        /// <summary>
        /// The bucket width is a plain int. Without an origin, Maybe None is passed, so both
        /// overloads reach the same constructor.
        /// </summary>
        public static SQLExpression DateBucket(this string expression, DatePart datePart,
            int number)
            => new DateBucketFunction(expression, datePart, number, Maybe<SQLExpression>.None);

        public static SQLExpression DateBucket(this string expression, DatePart datePart,
            int number, SQLExpression origin)
            => new DateBucketFunction(expression, datePart, number, origin);

        /// <summary>
        /// The receiver is passed as the start and the argument as the end date expression.
        /// DateDiffBig below keeps the same order.
        /// </summary>
        public static SQLExpression DateDiff(this string expression, DatePart datePart,
            SQLExpression endDateExpression)
            => new DateDiffFunction(expression, datePart, endDateExpression);

        public static SQLExpression DateDiffBig(this string expression, DatePart datePart,
            SQLExpression endDateExpression)
            => new DateDiffBigFunction(expression, datePart, endDateExpression);

        public static SQLExpression DateTrunc(this string expression, DatePart datePart)
            => new DateTruncFunction(expression, datePart);

        /// <summary>
        /// Passing None explicitly to the second overload builds the same object as this one.
        /// </summary>
        public static SQLExpression EOMonth(this string expression)
            => new EOMonthFunction(expression, Maybe<SQLExpression>.None);
        public static SQLExpression EOMonth(this string expression,
            Maybe<SQLExpression> monthToAddExpression)
            => new EOMonthFunction(expression, monthToAddExpression);

        public static SQLExpression SwitchOffset(this string expression, SQLExpression offset) =>
            new SwitchOffsetFunction(expression, offset);

        public static SQLExpression ToDateTimeOffset(this string expression, SQLExpression offset) =>
            new ToDateTimeOffsetFunction(expression, offset);

        public static SQLExpression IsDate(this string expression) => new IsDateFunction(expression);

        /// <summary>
        /// The time zone name is a C# string handed to the constructor as it is.
        /// </summary>
        public static SQLExpression AtTimeZone(this string expression, string timeZoneName) =>
            new AtTimeZoneFunction(expression, timeZoneName);

        /// <summary>
        /// The piece number is a plain int, not an SQLExpression.
        /// </summary>
        public static SQLExpression ParseName(this string expression, int objectPiece) =>
            new ParseNameFunction(expression, objectPiece);
        public static SQLExpression Ascii(this string expression) => new AsciiFunction(expression);

        /// <summary>
        /// The receiver is the string searched, but CharIndexFunction takes the text to find first,
        /// so the two swap places when passed on. The default start of 0 converts implicitly to a
        /// Maybe&lt;int&gt; that holds a value. The constructor that maps it to a literal is used,
        /// so this method always supplies a start. For example, "Name".CharIndex("x") gives find
        /// "x", search "Name" and start 0.
        /// </summary>
        public static SQLExpression CharIndex(this string searchExpression, string findExpression, int start = 0) =>
            new CharIndexFunction(findExpression, searchExpression, start);

        /// <summary>
        /// The receiver is placed in front of the params array and each element is cast to
        /// SQLExpression. For example, "a".Concat("b", "c") yields the arguments a, b, c in that
        /// order. With no extra strings, the array holds only the receiver.
        /// </summary>
        public static SQLExpression Concat(this string expression, params string[] expressions) =>
            new ConcatFunction(new[] { expression }.Concat(expressions).Select(expr => (SQLExpression)expr).ToArray());

        /// <summary>
        /// The separator is kept apart and never joins the argument array. For example,
        /// "a".ConcatWS(",", "b") gives separator "," and arguments a, b.
        /// </summary>
        public static SQLExpression ConcatWS(this string expression, string separatorExpression, params string[] expressions) =>
            new ConcatWSFunction(separatorExpression, new[] { expression }.Concat(expressions).Select(expr => (SQLExpression)expr).ToArray());
        public static SQLExpression Difference(this string expression1, string expression2) =>
            new DifferenceFunction(expression1, expression2);
        /// <summary>
        /// The culture defaults to null and is passed on unchanged, as is the format string.
        /// </summary>
        public static SQLExpression Format(this string expression, string format, string culture = null) =>
            new FormatFunction(expression, format, culture);
        public static SQLExpression Left(this string expression, SQLExpression characters) =>
            new LeftFunction(expression, characters);
        public static SQLExpression Len(this string expression) =>
            new LenFunction(expression);
        public static SQLExpression Lower(this string expression) => new LowerFunction(expression);
        public static SQLExpression LTrim(this string expression) =>
            new LTrimFunction(expression);
        public static SQLExpression PatIndex(this string expression, string pattern) =>
            new PatIndexFunction(expression, pattern);
        /// <summary>
        /// The receiver is the name to quote. The quote string defaults to null and is passed on
        /// unchanged.
        /// </summary>
        public static SQLExpression QuoteName(this string name, string quoteString = null) =>
            new QuoteNameFunction(name, quoteString);

        /// <summary>
        /// In C#, instance methods of string win over extension methods. An extension named Replace
        /// would therefore be hidden whenever the arguments fit string.Replace, and the distinct
        /// name avoids that.
        /// </summary>
        public static SQLExpression Replace_SQL(this string expression, SQLExpression pattern, SQLExpression replacement)=> new ReplaceFunction(expression, pattern, replacement);

        public static SQLExpression Replicate(this string expression, SQLExpression repeats) =>
            new ReplicateFunction(expression, repeats);
        public static SQLExpression Reverse(this string expression) => new ReverseFunction(expression);
        public static SQLExpression Right(this string expression, SQLExpression characters) =>
            new RightFunction(expression, characters);
        public static SQLExpression RTrim(this string expression) =>
            new RTrimFunction(expression);
        public static SQLExpression Soundex(this string expression) => new SoundexFunction(expression);
        /// <summary>
        /// Missing length and decimal places are filled with Maybe None. Decimal places can only be
        /// given together with a length.
        /// </summary>
        public static SQLExpression Str(this string expression) =>
            new StrFunction(expression, Maybe<SQLExpression>.None, Maybe<SQLExpression>.None);

        public static SQLExpression Str(this string expression, Maybe<SQLExpression> length)
            =>
                new StrFunction(expression, length, Maybe<SQLExpression>.None);

        public static SQLExpression Str(this string expression, Maybe<SQLExpression> length, Maybe<SQLExpression> decimalPlaces)
            =>
                new StrFunction(expression, length, decimalPlaces);

        /// <summary>
        /// Start and length are SQLExpression values, while the replacement text is a C# string.
        /// </summary>
        public static SQLExpression Stuff(this string expression, SQLExpression start, SQLExpression length, string replacement)
            =>
                new StuffFunction(expression, start, length, replacement);

        /// <summary>
        /// Named apart from string.Substring for the same reason as Replace_SQL, since the instance
        /// method would otherwise be chosen first.
        /// </summary>
        public static SQLExpression Substring_SQL(this string expression, SQLExpression start, SQLExpression length)
            =>
                new SubstringFunction(expression, start, length);

        /// <summary>
        /// Both the characters to replace and their translations are C# strings passed in that
        /// order.
        /// </summary>
        public static SQLExpression Translate(this string expression, string characters, string translations)
            =>
                new TranslateFunction(expression, characters, translations);
        public static SQLExpression Trim(this string expression) =>
            new TrimFunction(expression);
        public static SQLExpression Unicode(this string expression) => new UnicodeFunction(expression);
        public static SQLExpression Upper(this string expression) => new UpperFunction(expression);

        /// <summary>
        /// The receiver is the checked expression, and the default value is any SQLExpression.
        /// </summary>
        public static SQLExpression IsNull(this string expression, SQLExpression defaultValue) =>
            new IsNullFunction(expression, defaultValue);
        public static SQLExpression IsNumeric(this string expression) => new IsNumericFunction(expression);
    }
}
