/*
 * Turns a parsed T-SQL scalar expression into a FluentSql expression tree by recursion. Visit
 * dispatches on the node type, and VisitPredicate handles the boolean conditions of searched CASE
 * WHEN clauses. Function calls and @@ variables go through lookup tables built once per type, and
 * date-part names through a third. The function factories call back into the visitor through Arg,
 * OptionalArg, StringArg and IntegerArg, which check argument counts and literal kinds before
 * visiting. Every rejection is a NotSupportedException, most of them built by Unsupported with the
 * node's text recovered by Fragment; the visitor has no instance fields, so one instance can visit
 * any number of trees.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression.Literal;
using Dorlavex.FluentSql.Expression.Operations;
using Dorlavex.FluentSql.Function;
using Dom = Microsoft.SqlServer.TransactSql.ScriptDom;

namespace Dorlavex.FluentSql.Expression
{
    /// <summary>
    /// Maps a ScriptDom expression tree (from TSql.ParseExpression) onto FluentSql expressions.
    /// A construct FluentSql has no class for throws a NotSupportedException naming it.
    /// </summary>
    public class SQLExpressionVisitor
    {
        static readonly Dictionary<string, Func<SQLExpression>> GlobalVariables =
            new Dictionary<string, Func<SQLExpression>>(StringComparer.OrdinalIgnoreCase)
            {
                ["@@DATEFIRST"] = () => new DateFirstFunction(),
                ["@@DBTS"] = () => new DBTSFunction(),
                ["@@LANGID"] = () => new LangIdFunction(),
                ["@@LANGUAGE"] = () => new LanguageFunction(),
                ["@@LOCK_TIMEOUT"] = () => new LockTimeoutFunction(),
                ["@@MAX_CONNECTIONS"] = () => new MaxConnectionsFunction(),
                ["@@MAX_PRECISION"] = () => new MaxPrecisionFunction(),
                ["@@NESTLEVEL"] = () => new NestLevelFunction(),
                ["@@OPTIONS"] = () => new OptionsFunction(),
                ["@@REMSERVER"] = () => new RemServerFunction(),
                ["@@SERVERNAME"] = () => new ServerNameFunction(),
                ["@@SERVICENAME"] = () => new ServiceNameFunction(),
                ["@@SPID"] = () => new SpidFunction(),
                ["@@TEXTSIZE"] = () => new TextSizeFunction(),
                ["@@VERSION"] = () => new VersionFunction(),
            };

        /// <summary>
        /// Function name -> factory over the visitor and the raw ScriptDom arguments, in T-SQL argument order.
        /// </summary>
        static readonly Dictionary<string, Func<SQLExpressionVisitor, IList<Dom.ScalarExpression>, SQLExpression>> Functions =
            new Dictionary<string, Func<SQLExpressionVisitor, IList<Dom.ScalarExpression>, SQLExpression>>(StringComparer.OrdinalIgnoreCase)
            {
                ["ABS"] = (v, a) => new AbsFunction(v.Arg(a, 0, 1)),
                ["ACOS"] = (v, a) => new AcosFunction(v.Arg(a, 0, 1)),
                ["ASIN"] = (v, a) => new AsinFunction(v.Arg(a, 0, 1)),
                ["ATAN"] = (v, a) => new AtanFunction(v.Arg(a, 0, 1)),
                ["CEILING"] = (v, a) => new CeilingFunction(v.Arg(a, 0, 1)),
                ["COS"] = (v, a) => new CosFunction(v.Arg(a, 0, 1)),
                ["COT"] = (v, a) => new CotFunction(v.Arg(a, 0, 1)),
                ["DEGREES"] = (v, a) => new DegreesFunction(v.Arg(a, 0, 1)),
                ["EXP"] = (v, a) => new ExpFunction(v.Arg(a, 0, 1)),
                ["FLOOR"] = (v, a) => new FloorFunction(v.Arg(a, 0, 1)),
                ["LOG"] = (v, a) => new LogFunction(v.Arg(a, 0, 1, 2), v.OptionalArg(a, 1)),
                ["LOG10"] = (v, a) => new Log10Function(v.Arg(a, 0, 1)),
                ["POWER"] = (v, a) => new PowerFunction(v.Arg(a, 0, 2), v.Arg(a, 1, 2)),
                ["RADIANS"] = (v, a) => new RadiansFunction(v.Arg(a, 0, 1)),
                ["ROUND"] = (v, a) => a.Count == 3
                    ? new RoundFunction(v.Arg(a, 0, 3), v.Arg(a, 1, 3), v.IntegerArg(a, 2) != 0)
                    : new RoundFunction(v.Arg(a, 0, 2), v.Arg(a, 1, 2)),
                ["SIGN"] = (v, a) => new SignFunction(v.Arg(a, 0, 1)),
                ["SIN"] = (v, a) => new SinFunction(v.Arg(a, 0, 1)),
                ["SQRT"] = (v, a) => new SqrtFunction(v.Arg(a, 0, 1)),
                ["SQUARE"] = (v, a) => new SquareFunction(v.Arg(a, 0, 1)),
                ["TAN"] = (v, a) => new TanFunction(v.Arg(a, 0, 1)),

                ["ASCII"] = (v, a) => new AsciiFunction(v.Arg(a, 0, 1)),
                ["CHAR"] = (v, a) => new CharFunction(v.Arg(a, 0, 1)),
                ["CHARINDEX"] = (v, a) => new CharIndexFunction(v.Arg(a, 0, 2, 3), v.Arg(a, 1, 2, 3), v.OptionalArg(a, 2)),
                ["CONCAT"] = (v, a) => new ConcatFunction(a.Select(v.Visit).ToArray()),
                ["CONCAT_WS"] = (v, a) => new ConcatWSFunction(v.Arg(a, 0, a.Count), a.Skip(1).Select(v.Visit).ToArray()),
                ["DIFFERENCE"] = (v, a) => new DifferenceFunction(v.Arg(a, 0, 2), v.Arg(a, 1, 2)),
                ["FORMAT"] = (v, a) => new FormatFunction(v.Arg(a, 0, 2, 3), v.StringArg(a, 1), a.Count == 3 ? v.StringArg(a, 2) : null),
                ["LEN"] = (v, a) => new LenFunction(v.Arg(a, 0, 1)),
                ["LOWER"] = (v, a) => new LowerFunction(v.Arg(a, 0, 1)),
                ["LTRIM"] = (v, a) => new LTrimFunction(v.Arg(a, 0, 1)),
                ["NCHAR"] = (v, a) => new NCharFunction(v.Arg(a, 0, 1)),
                ["PATINDEX"] = (v, a) => new PatIndexFunction(v.Arg(a, 1, 2), v.StringArg(a, 0)),
                ["REPLACE"] = (v, a) => new ReplaceFunction(v.Arg(a, 0, 3), v.Arg(a, 1, 3), v.Arg(a, 2, 3)),
                ["REPLICATE"] = (v, a) => new ReplicateFunction(v.Arg(a, 0, 2), v.Arg(a, 1, 2)),
                ["REVERSE"] = (v, a) => new ReverseFunction(v.Arg(a, 0, 1)),
                ["RTRIM"] = (v, a) => new RTrimFunction(v.Arg(a, 0, 1)),
                ["SOUNDEX"] = (v, a) => new SoundexFunction(v.Arg(a, 0, 1)),
                ["SPACE"] = (v, a) => new SpaceFunction(v.Arg(a, 0, 1)),
                ["STR"] = (v, a) => new StrFunction(v.Arg(a, 0, 1, 2, 3), v.OptionalArg(a, 1), v.OptionalArg(a, 2)),
                ["STUFF"] = (v, a) => new StuffFunction(v.Arg(a, 0, 4), v.Arg(a, 1, 4), v.Arg(a, 2, 4), v.StringArg(a, 3)),
                ["SUBSTRING"] = (v, a) => new SubstringFunction(v.Arg(a, 0, 3), v.Arg(a, 1, 3), v.Arg(a, 2, 3)),
                ["TRANSLATE"] = (v, a) => new TranslateFunction(v.Arg(a, 0, 3), v.StringArg(a, 1), v.StringArg(a, 2)),
                ["TRIM"] = (v, a) => new TrimFunction(v.Arg(a, 0, 1)),
                ["UNICODE"] = (v, a) => new UnicodeFunction(v.Arg(a, 0, 1)),
                ["UPPER"] = (v, a) => new UpperFunction(v.Arg(a, 0, 1)),

                ["DATEADD"] = (v, a) => new DateAddFunction(v.Arg(a, 2, 3), DatePartArg(a, 0), v.Arg(a, 1, 3)),
                ["DATEDIFF"] = (v, a) => new DateDiffFunction(v.Arg(a, 1, 3), DatePartArg(a, 0), v.Arg(a, 2, 3)),
                ["DATEDIFF_BIG"] = (v, a) => new DateDiffBigFunction(v.Arg(a, 1, 3), DatePartArg(a, 0), v.Arg(a, 2, 3)),
                ["DATENAME"] = (v, a) => new DateNameFunction(v.Arg(a, 1, 2), DatePartArg(a, 0)),
                ["DATEPART"] = (v, a) => new DatePartFunction(v.Arg(a, 1, 2), DatePartArg(a, 0)),
                ["DATETRUNC"] = (v, a) => new DateTruncFunction(v.Arg(a, 1, 2), DatePartArg(a, 0)),
                ["DATEFROMPARTS"] = (v, a) => new DateFromPartsFunction(v.Arg(a, 0, 3), v.Arg(a, 1, 3), v.Arg(a, 2, 3)),
                ["DAY"] = (v, a) => new DayFunction(v.Arg(a, 0, 1)),
                ["EOMONTH"] = (v, a) => new EOMonthFunction(v.Arg(a, 0, 1, 2), v.OptionalArg(a, 1)),
                ["GETDATE"] = (v, a) => NoArguments(a, new GetDateFunction()),
                ["GETUTCDATE"] = (v, a) => NoArguments(a, new GetUTCDateFunction()),
                ["ISDATE"] = (v, a) => new IsDateFunction(v.Arg(a, 0, 1)),
                ["MONTH"] = (v, a) => new MonthFunction(v.Arg(a, 0, 1)),
                ["SWITCHOFFSET"] = (v, a) => new SwitchOffsetFunction(v.Arg(a, 0, 2), v.Arg(a, 1, 2)),
                ["SYSDATETIME"] = (v, a) => NoArguments(a, new SysDateTimeFunction()),
                ["SYSDATETIMEOFFSET"] = (v, a) => NoArguments(a, new SysDateTimeOffsetFunction()),
                ["SYSUTCDATETIME"] = (v, a) => NoArguments(a, new SysUTCDateTimeFunction()),
                ["TODATETIMEOFFSET"] = (v, a) => new ToDateTimeOffsetFunction(v.Arg(a, 0, 2), v.Arg(a, 1, 2)),
                ["YEAR"] = (v, a) => new YearFunction(v.Arg(a, 0, 1)),

                ["ISNULL"] = (v, a) => new IsNullFunction(v.Arg(a, 0, 2), v.Arg(a, 1, 2)),
                ["ISNUMERIC"] = (v, a) => new IsNumericFunction(v.Arg(a, 0, 1)),
            };

        /// <summary>
        /// Holds each full date-part name and its abbreviations, matched without regard to case, so
        /// DATEADD(MM, ...) and DATEADD(month, ...) both give DatePart.MONTH; a name not listed
        /// here makes DatePartArg throw.
        /// </summary>
        static readonly Dictionary<string, DatePart> DateParts = new Dictionary<string, DatePart>(StringComparer.OrdinalIgnoreCase)
        {
            ["year"] = DatePart.YEAR, ["yy"] = DatePart.YEAR, ["yyyy"] = DatePart.YEAR,
            ["quarter"] = DatePart.QUARTER, ["qq"] = DatePart.QUARTER, ["q"] = DatePart.QUARTER,
            ["month"] = DatePart.MONTH, ["mm"] = DatePart.MONTH, ["m"] = DatePart.MONTH,
            ["dayofyear"] = DatePart.DAY_OF_YEAR, ["dy"] = DatePart.DAY_OF_YEAR, ["y"] = DatePart.DAY_OF_YEAR,
            ["day"] = DatePart.DAY, ["dd"] = DatePart.DAY, ["d"] = DatePart.DAY,
            ["week"] = DatePart.WEEK, ["wk"] = DatePart.WEEK, ["ww"] = DatePart.WEEK,
            ["weekday"] = DatePart.WEEKDAY, ["dw"] = DatePart.WEEKDAY, ["w"] = DatePart.WEEKDAY,
            ["hour"] = DatePart.HOUR, ["hh"] = DatePart.HOUR,
            ["minute"] = DatePart.MINUTE, ["mi"] = DatePart.MINUTE, ["n"] = DatePart.MINUTE,
            ["second"] = DatePart.SECOND, ["ss"] = DatePart.SECOND, ["s"] = DatePart.SECOND,
            ["millisecond"] = DatePart.MILLISECOND, ["ms"] = DatePart.MILLISECOND,
            ["microsecond"] = DatePart.MICROSECOND, ["mcs"] = DatePart.MICROSECOND,
            ["nanosecond"] = DatePart.NANOSECOND, ["ns"] = DatePart.NANOSECOND,
            ["tzoffset"] = DatePart.TZ_OFFSET, ["tz"] = DatePart.TZ_OFFSET,
            ["iso_week"] = DatePart.ISO_WEEK, ["isowk"] = DatePart.ISO_WEEK, ["isoww"] = DatePart.ISO_WEEK,
        };

        /// <summary>
        /// Cases are tested top to bottom and the first match wins; the guard on ParameterlessCall
        /// lets only CURRENT_TIMESTAMP through that case, and any node type without a case reaches
        /// default and throws.
        /// </summary>
        public SQLExpression Visit(Dom.ScalarExpression expression)
        {
            switch (expression)
            {
                case Dom.IntegerLiteral integer:
                    // NumberStyles.None accepts digits only; a literal too large for a long, such
                    // as 9223372036854775808, fails TryParse and is kept as a DecimalExpression
                    // instead.
                    return long.TryParse(integer.Value, NumberStyles.None, CultureInfo.InvariantCulture, out var value)
                        ? (SQLExpression)new IntegerExpression(value)
                        : new DecimalExpression(decimal.Parse(integer.Value, CultureInfo.InvariantCulture));
                case Dom.NumericLiteral numeric:
                    return new DecimalExpression(decimal.Parse(numeric.Value, CultureInfo.InvariantCulture));
                case Dom.MoneyLiteral money:
                    // A leading $ is removed before the decimal parse, so $12.50 gives a
                    // DecimalExpression of 12.50.
                    return new DecimalExpression(decimal.Parse(money.Value.TrimStart('$'), CultureInfo.InvariantCulture));
                case Dom.RealLiteral real:
                    return new FloatingPointExpression(double.Parse(real.Value, CultureInfo.InvariantCulture));
                case Dom.StringLiteral text:
                    return new StringExpression(text.Value);
                case Dom.NullLiteral _:
                    return Null.Value;
                case Dom.ColumnReferenceExpression column:
                    return VisitColumn(column);
                case Dom.VariableReference variable:
                    return VariableName.Create(variable.Name).Value;
                case Dom.GlobalVariableExpression global:
                    // The node's name is looked up as it stands, prefix included; a global
                    // variable with no entry throws with its name in the message.
                    return GlobalVariables.TryGetValue(global.Name, out var configurationFunction)
                        ? configurationFunction()
                        : throw Unsupported($"the global variable {global.Name}");
                case Dom.ParenthesisExpression parenthesis:
                    // FluentSql adds the parentheses operator precedence needs when it renders.
                    return Visit(parenthesis.Expression);
                case Dom.UnaryExpression unary:
                    return VisitUnary(unary);
                case Dom.BinaryExpression binary:
                    // Only arithmetic operators map. The left operand is visited before the
                    // operator is mapped and the right one after, so an unsupported left operand
                    // is reported before a bitwise operator is.
                    return new ArithmeticExpression(Visit(binary.FirstExpression), ArithmeticOperatorOf(binary.BinaryExpressionType), Visit(binary.SecondExpression));
                case Dom.SearchedCaseExpression searched:
                    // A searched CASE has no input expression, so None goes first and each WHEN
                    // condition is visited as a predicate; a missing ELSE becomes None through
                    // OptionalExpression.
                    return new CaseExpressionComplete(
                        Maybe<SQLExpression>.None,
                        searched.WhenClauses.Select(w => new WhenClause(VisitPredicate(w.WhenExpression), Visit(w.ThenExpression))),
                        OptionalExpression(searched.ElseExpression));
                case Dom.SimpleCaseExpression simple:
                    // A simple CASE compares its input with each WHEN value, so those values are
                    // visited as scalar expressions, not predicates.
                    return new CaseExpressionComplete(
                        Visit(simple.InputExpression),
                        simple.WhenClauses.Select(w => new WhenClause(Visit(w.WhenExpression), Visit(w.ThenExpression))),
                        OptionalExpression(simple.ElseExpression));
                case Dom.CoalesceExpression coalesce:
                    return new CoalesceExpression(coalesce.Expressions.Select(Visit));
                case Dom.NullIfExpression nullIf:
                    return new NullIfExpression(Visit(nullIf.FirstExpression), Visit(nullIf.SecondExpression));
                case Dom.CastCall cast:
                    // CAST and TRY_CAST carry a type reference that DataTypeOf maps; CONVERT and
                    // TRY_CONVERT also pass their style, e.g. CONVERT(varchar(10), d, 103) gives
                    // style 103, and no style gives None.
                    return new CastFunction(Visit(cast.Parameter), DataTypeOf(cast.DataType));
                case Dom.TryCastCall tryCast:
                    return new TryCastFunction(Visit(tryCast.Parameter), DataTypeOf(tryCast.DataType));
                case Dom.ConvertCall convert:
                    return new ConvertFunction(Visit(convert.Parameter), DataTypeOf(convert.DataType), StyleOf(convert.Style));
                case Dom.TryConvertCall tryConvert:
                    return new TryConvertFunction(Visit(tryConvert.Parameter), DataTypeOf(tryConvert.DataType), StyleOf(tryConvert.Style));
                case Dom.LeftFunctionCall left:
                    // LEFT and RIGHT arrive as their own node types, so they are handled here and
                    // not through the Functions table; each takes exactly two arguments, the count
                    // being checked by Arg.
                    return new LeftFunction(Arg(left.Parameters, 0, 2), Arg(left.Parameters, 1, 2));
                case Dom.RightFunctionCall right:
                    return new RightFunction(Arg(right.Parameters, 0, 2), Arg(right.Parameters, 1, 2));
                case Dom.ParameterlessCall parameterless when parameterless.ParameterlessCallType == Dom.ParameterlessCallType.CurrentTimestamp:
                    return new CurrentTimestampFunction();
                case Dom.FunctionCall call:
                    return VisitFunctionCall(call);
                default:
                    // Any other node, such as a subquery, throws with its original text and node
                    // type name.
                    throw Unsupported(DescribeNode(expression));
            }
        }

        /// <summary>
        /// Accepts only a plain one-part column name. A qualified name such as t.Amount, a
        /// reference that is not Regular, or a name that Identifier.Create rejects all throw
        /// NotSupportedException, the last with Create's own message.
        /// </summary>
        SQLExpression VisitColumn(Dom.ColumnReferenceExpression column)
        {
            if (column.ColumnType != Dom.ColumnType.Regular || column.MultiPartIdentifier == null)
            {
                throw Unsupported($"the column reference '{Fragment(column)}'");
            }

            var identifiers = column.MultiPartIdentifier.Identifiers;
            if (identifiers.Count != 1)
            {
                throw Unsupported($"the multi-part column name '{Fragment(column)}' (name the column only)");
            }

            var identifier = Identifier.Create(identifiers[0].Value);
            if (identifier.IsFailure)
            {
                throw new NotSupportedException(identifier.Error.Message);
            }

            return identifier.Value;
        }

        SQLExpression VisitUnary(Dom.UnaryExpression unary)
        {
            switch (unary.UnaryExpressionType)
            {
                case Dom.UnaryExpressionType.Positive:
                    return Visit(unary.Expression);
                // A minus sign on a numeric literal is folded into the literal, so -5 becomes
                // IntegerExpression(-5) rather than an arithmetic node.
                case Dom.UnaryExpressionType.Negative:
                    switch (unary.Expression)
                    {
                        case Dom.IntegerLiteral integer when long.TryParse(integer.Value, NumberStyles.None, CultureInfo.InvariantCulture, out var value):
                            return new IntegerExpression(-value);
                        case Dom.NumericLiteral numeric:
                            return new DecimalExpression(-decimal.Parse(numeric.Value, CultureInfo.InvariantCulture));
                        case Dom.RealLiteral real:
                            return new FloatingPointExpression(-double.Parse(real.Value, CultureInfo.InvariantCulture));
                        // For example, -9223372036854775808 fails the long parse of its digits, so
                        // it lands here and becomes -1 * DecimalExpression(9223372036854775808).
                        default:
                            // FluentSql has no unary minus: -x is written as -1 * x, which has the same value.
                            return new ArithmeticExpression(new IntegerExpression(-1), ArithmeticOperator.Multiplication, Visit(unary.Expression));
                    }
                // Positive and Negative are handled above; any other unary type is reported as
                // bitwise NOT.
                default:
                    throw Unsupported("the bitwise NOT operator (~)");
            }
        }

        SQLExpression VisitFunctionCall(Dom.FunctionCall call)
        {
            // Rejects a call with a call target, an OVER clause or a DISTINCT or ALL filter, such
            // as SUM(x) OVER (...) or COUNT(DISTINCT x), before the name is looked at.
            if (call.CallTarget != null || call.OverClause != null || call.UniqueRowFilter != Dom.UniqueRowFilter.NotSpecified)
            {
                throw Unsupported($"the function call '{Fragment(call)}'");
            }

            var name = call.FunctionName.Value;
            // Names match the Functions keys without regard to case, so abs(x) is found; an
            // unknown name is reported upper-cased, so myfunc(x) gives "the function MYFUNC".
            if (!Functions.TryGetValue(name, out var factory))
            {
                throw Unsupported($"the function {name.ToUpperInvariant()}");
            }

            // The factory gets this visitor and the raw arguments, so count checks and the
            // visiting of arguments happen inside the factory, through Arg and the helpers beside
            // it.
            return factory(this, call.Parameters);
        }

        /// <summary>
        /// Used for the conditions of searched CASE WHEN clauses; parentheses are dropped and NOT
        /// is applied to the predicate visited inside it.
        /// </summary>
        Predicate VisitPredicate(Dom.BooleanExpression expression)
        {
            switch (expression)
            {
                case Dom.BooleanParenthesisExpression parenthesis:
                    return VisitPredicate(parenthesis.Expression);
                case Dom.BooleanNotExpression not:
                    return VisitPredicate(not.Expression).Not();
                case Dom.BooleanBinaryExpression binary:
                    // Any binary boolean type other than AND is taken as OR.
                    var logicalOperator = binary.BinaryExpressionType == Dom.BooleanBinaryExpressionType.And ? LogicalOperator.And : LogicalOperator.Or;
                    return new LogicalExpression(VisitPredicate(binary.FirstExpression), logicalOperator, VisitPredicate(binary.SecondExpression), Predicate.IS);
                case Dom.BooleanComparisonExpression comparison:
                    return new Operations.BinaryExpression(Visit(comparison.FirstExpression), ComparisonOperatorOf(comparison.ComparisonType), Visit(comparison.SecondExpression));
                case Dom.BooleanIsNullExpression isNull:
                    // IsNot is inverted, so the flag is true for IS NULL and false for IS NOT
                    // NULL.
                    return new IsNullExpression(Visit(isNull.Expression), !isNull.IsNot);
                // LIKE with an ESCAPE clause fails the guard and falls to default, which throws;
                // NOT LIKE maps to NotLike.
                case Dom.LikePredicate like when like.EscapeExpression == null:
                    return new Operations.BinaryExpression(Visit(like.FirstExpression), like.NotDefined ? ComparisonOperator.NotLike : ComparisonOperator.Like, Visit(like.SecondExpression));
                // IN is supported only over a list of values; a subquery falls to default. The
                // last flag is true for IN and false for NOT IN.
                case Dom.InPredicate inPredicate when inPredicate.Subquery == null:
                    return new InExpressionListExpression(Visit(inPredicate.Expression), inPredicate.Values.Select(Visit), !inPredicate.NotDefined);
                case Dom.BooleanTernaryExpression ternary:
                    // The flag is true only for BETWEEN, so NOT BETWEEN gives false.
                    return new BetweenExpression(Visit(ternary.FirstExpression), Visit(ternary.SecondExpression), Visit(ternary.ThirdExpression),
                        ternary.TernaryExpressionType == Dom.BooleanTernaryExpressionType.Between);
                default:
                    throw Unsupported(DescribeNode(expression));
            }
        }

        /// <summary>
        /// Maps the five arithmetic operators; the remaining binary types are bitwise and throw
        /// with the enum value's name.
        /// </summary>
        static ArithmeticOperator ArithmeticOperatorOf(Dom.BinaryExpressionType type)
        {
            switch (type)
            {
                case Dom.BinaryExpressionType.Add: return ArithmeticOperator.Addition;
                case Dom.BinaryExpressionType.Subtract: return ArithmeticOperator.Subtraction;
                case Dom.BinaryExpressionType.Multiply: return ArithmeticOperator.Multiplication;
                case Dom.BinaryExpressionType.Divide: return ArithmeticOperator.Division;
                case Dom.BinaryExpressionType.Modulo: return ArithmeticOperator.Modulus;
                default: throw Unsupported($"the bitwise operator {type}");
            }
        }

        /// <summary>
        /// Both &lt;&gt; and != map to NotEqual, !&lt; to GreaterThanOrEqual and !&gt; to
        /// LessThanOrEqual; any other comparison type throws.
        /// </summary>
        static ComparisonOperator ComparisonOperatorOf(Dom.BooleanComparisonType type)
        {
            switch (type)
            {
                case Dom.BooleanComparisonType.Equals: return ComparisonOperator.Equal;
                case Dom.BooleanComparisonType.NotEqualToBrackets:
                case Dom.BooleanComparisonType.NotEqualToExclamation: return ComparisonOperator.NotEqual;
                case Dom.BooleanComparisonType.GreaterThan: return ComparisonOperator.GreaterThan;
                case Dom.BooleanComparisonType.GreaterThanOrEqualTo:
                case Dom.BooleanComparisonType.NotLessThan: return ComparisonOperator.GreaterThanOrEqual;
                case Dom.BooleanComparisonType.LessThan: return ComparisonOperator.LessThan;
                case Dom.BooleanComparisonType.LessThanOrEqualTo:
                case Dom.BooleanComparisonType.NotGreaterThan: return ComparisonOperator.LessThanOrEqual;
                default: throw Unsupported($"the comparison {type}");
            }
        }

        /// <summary>
        /// Only built-in type references are mapped; any other kind of type reference throws with
        /// its text.
        /// </summary>
        static IDataType DataTypeOf(Dom.DataTypeReference dataType)
        {
            if (!(dataType is Dom.SqlDataTypeReference sqlType))
            {
                throw Unsupported($"the data type {Fragment(dataType)}");
            }

            var parameters = sqlType.Parameters;
            // MAX is checked first, so for varchar(max), nvarchar(max) and varbinary(max) First is
            // never called on the MAX parameter.
            bool isMax = parameters.Count == 1 && parameters[0] is Dom.MaxLiteral;
            // These local functions parse only when called, so types without parameters such as
            // Int never read them. A missing parameter gives None: decimal(10, 2) gives
            // Decimal(10, 2), and decimal alone gives Decimal(None, None).
            Maybe<int> First() => parameters.Count > 0 ? Maybe<int>.From(int.Parse(parameters[0].Value, CultureInfo.InvariantCulture)) : Maybe<int>.None;
            Maybe<int> Second() => parameters.Count > 1 ? Maybe<int>.From(int.Parse(parameters[1].Value, CultureInfo.InvariantCulture)) : Maybe<int>.None;

            switch (sqlType.SqlDataTypeOption)
            {
                case Dom.SqlDataTypeOption.Binary: return DataType.Binary(First());
                case Dom.SqlDataTypeOption.VarBinary: return isMax ? (IDataType)DataType.VarBinaryMax : DataType.VarBinary(First());
                case Dom.SqlDataTypeOption.Image: return DataType.Image;
                case Dom.SqlDataTypeOption.Char: return DataType.Char(First());
                case Dom.SqlDataTypeOption.VarChar: return isMax ? (IDataType)DataType.VarCharMax : DataType.VarChar(First());
                case Dom.SqlDataTypeOption.Text: return DataType.Text;
                case Dom.SqlDataTypeOption.NChar: return DataType.NChar(First());
                case Dom.SqlDataTypeOption.NVarChar: return isMax ? (IDataType)DataType.NVarCharMax : DataType.NVarChar(First());
                case Dom.SqlDataTypeOption.NText: return DataType.NText;
                case Dom.SqlDataTypeOption.Date: return DataType.Date;
                case Dom.SqlDataTypeOption.DateTime: return DataType.DateTime;
                case Dom.SqlDataTypeOption.DateTime2: return DataType.DateTime2(First());
                case Dom.SqlDataTypeOption.DateTimeOffset: return DataType.DateTimeOffset(First());
                case Dom.SqlDataTypeOption.SmallDateTime: return DataType.SmallDateTime;
                case Dom.SqlDataTypeOption.Time: return DataType.Time(First());
                case Dom.SqlDataTypeOption.Bit: return DataType.Bit;
                case Dom.SqlDataTypeOption.Decimal: return DataType.Decimal(First(), Second());
                case Dom.SqlDataTypeOption.Numeric: return DataType.Numeric(First(), Second());
                case Dom.SqlDataTypeOption.Float: return DataType.Float(First());
                case Dom.SqlDataTypeOption.Real: return DataType.Real(First());
                case Dom.SqlDataTypeOption.TinyInt: return DataType.TinyInt;
                case Dom.SqlDataTypeOption.SmallInt: return DataType.SmallInt;
                case Dom.SqlDataTypeOption.Int: return DataType.Int;
                case Dom.SqlDataTypeOption.BigInt: return DataType.BigInt;
                case Dom.SqlDataTypeOption.SmallMoney: return DataType.SmallMoney;
                case Dom.SqlDataTypeOption.Money: return DataType.Money;
                case Dom.SqlDataTypeOption.UniqueIdentifier: return DataType.UniqueIdentifier;
                // A built-in type not listed, such as sql_variant, throws with its text.
                default: throw Unsupported($"the data type {Fragment(dataType)}");
            }
        }

        /// <summary>
        /// A missing style gives None; a style must be a whole-number literal, and any expression
        /// in its place throws.
        /// </summary>
        Maybe<int> StyleOf(Dom.ScalarExpression style)
        {
            if (style == null)
            {
                return Maybe<int>.None;
            }

            return style is Dom.IntegerLiteral integer
                ? Maybe<int>.From(int.Parse(integer.Value, CultureInfo.InvariantCulture))
                : throw Unsupported($"the conversion style '{Fragment(style)}' (a number is expected)");
        }

        Maybe<SQLExpression> OptionalExpression(Dom.ScalarExpression expression) =>
            expression == null ? Maybe<SQLExpression>.None : Maybe<SQLExpression>.From(Visit(expression));

        /// <summary>
        /// The argument at index, once the count is checked against the counts the function takes.
        /// </summary>
        SQLExpression Arg(IList<Dom.ScalarExpression> arguments, int index, params int[] allowedCounts)
        {
            // The count check runs on every call, so each Arg in a factory checks the whole list
            // again; POWER(2) fails with "The function takes 2 arguments, not 1." and STR with
            // four arguments lists "1 or 2 or 3".
            if (!allowedCounts.Contains(arguments.Count))
            {
                throw new NotSupportedException($"The function takes {string.Join(" or ", allowedCounts)} arguments, not {arguments.Count}.");
            }

            return Visit(arguments[index]);
        }

        /// <summary>
        /// An argument past the end gives None instead of throwing; the count itself is checked by
        /// the Arg calls in the same factory.
        /// </summary>
        Maybe<SQLExpression> OptionalArg(IList<Dom.ScalarExpression> arguments, int index) =>
            arguments.Count > index ? Maybe<SQLExpression>.From(Visit(arguments[index])) : Maybe<SQLExpression>.None;

        /// <summary>
        /// Accepts only a string literal, not an expression; a missing argument throws the same
        /// error. The message counts from 1, so index 1 is reported as "Argument 2".
        /// </summary>
        string StringArg(IList<Dom.ScalarExpression> arguments, int index) =>
            arguments.Count > index && arguments[index] is Dom.StringLiteral text
                ? text.Value
                : throw new NotSupportedException($"Argument {index + 1} must be a string literal.");

        /// <summary>
        /// Does not check the count; ROUND calls it only after seeing three arguments, so ROUND(x,
        /// 2, 1) passes true as its third value and ROUND(x, 2, 0) passes false.
        /// </summary>
        int IntegerArg(IList<Dom.ScalarExpression> arguments, int index) =>
            arguments[index] is Dom.IntegerLiteral integer
                ? int.Parse(integer.Value, CultureInfo.InvariantCulture)
                : throw new NotSupportedException($"Argument {index + 1} must be a whole number.");

        /// <summary>
        /// Static and does no visiting. For DATEADD(day, 1, d), "day" is read from a one-part
        /// column reference and gives DatePart.DAY. A quoted 'day' is a string literal and is
        /// rejected, as is a missing argument, whose message says "nothing".
        /// </summary>
        static DatePart DatePartArg(IList<Dom.ScalarExpression> arguments, int index)
        {
            // ScriptDom reads a date part as a column name or as an identifier literal.
            string name = null;
            if (arguments.Count > index)
            {
                switch (arguments[index])
                {
                    case Dom.ColumnReferenceExpression column when column.MultiPartIdentifier?.Count == 1:
                        name = column.MultiPartIdentifier.Identifiers[0].Value;
                        break;
                    case Dom.IdentifierLiteral identifier:
                        name = identifier.Value;
                        break;
                }
            }

            return name != null && DateParts.TryGetValue(name, out var datePart)
                ? datePart
                : throw new NotSupportedException($"Argument {index + 1} must be a date part such as year, month or day, not {(arguments.Count > index ? DescribeNode(arguments[index]) : "nothing")}.");
        }

        /// <summary>
        /// The function object is built before the check; with any argument present it is discarded
        /// and the call throws.
        /// </summary>
        static SQLExpression NoArguments(IList<Dom.ScalarExpression> arguments, SQLExpression function) =>
            arguments.Count == 0 ? function : throw new NotSupportedException("The function takes no arguments.");

        /// <summary>
        /// Returns the exception rather than throwing it, so callers write throw Unsupported(...),
        /// which also fits inside conditional expressions and switch cases.
        /// </summary>
        static NotSupportedException Unsupported(string what) =>
            new NotSupportedException($"Transform expressions do not support {what}.");

        /// <summary>
        /// Gives the quoted source text followed by the node's type name in parentheses.
        /// </summary>
        static string DescribeNode(Dom.TSqlFragment fragment) => $"'{Fragment(fragment)}' ({fragment.GetType().Name})";

        /// <summary>
        /// The original text of a node, from its tokens.
        /// </summary>
        static string Fragment(Dom.TSqlFragment fragment)
        {
            // A node built in code rather than parsed has no token stream or a negative first
            // index; its type name is returned instead of text.
            if (fragment.ScriptTokenStream == null || fragment.FirstTokenIndex < 0)
            {
                return fragment.GetType().Name;
            }

            // Takes the tokens from FirstTokenIndex to LastTokenIndex inclusive, hence the +1:
            // indexes 4 to 6 take three tokens.
            return string.Concat(fragment.ScriptTokenStream
                .Skip(fragment.FirstTokenIndex)
                .Take(fragment.LastTokenIndex - fragment.FirstTokenIndex + 1)
                .Select(t => t.Text));
        }
    }
}
