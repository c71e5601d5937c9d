/*
 * Base for SQL expression nodes. It gives each node a fluent surface that builds new nodes with
 * the receiver as the left operand: arithmetic, comparisons, null tests, assignments and aliasing.
 * The C# arithmetic operators delegate to the matching methods. Implicit conversions let plain
 * .NET values stand wherever an SQLExpression is expected, so col * 2 or col.IsEqualTo(5) compiles
 * without wrapping when col is already an expression.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CSharpFunctionalExtensions;
using Dorlavex.FluentSql.Expression.Literal;
using Dorlavex.FluentSql.Expression.Operations;
using Dorlavex.FluentSql.Query;

namespace Dorlavex.FluentSql.Expression
{
    public abstract class SQLExpression : SelectListExpression, ISQLElement
    {
        /// <summary>
        /// The alias is an Identifier, so a string passed here is validated and bracket-quoted.
        /// </summary>
        public AliasedExpression As(Identifier alias)
        {
            return new AliasedExpression(this, alias);
        }

        /// <summary>
        /// Each arithmetic method puts this expression on the left, so a.Minus(b) means a - b and
        /// a.DivideBy(b) means a / b.
        /// </summary>
        public ArithmeticExpression Plus(SQLExpression expresison)
        {
            return new ArithmeticExpression(this, ArithmeticOperator.Addition, expresison);
        }

        public ArithmeticExpression Minus(SQLExpression expresison)
        {
            return new ArithmeticExpression(this, ArithmeticOperator.Subtraction, expresison);
        }

        public ArithmeticExpression MultiplyBy(SQLExpression expresison)
        {
            return new ArithmeticExpression(this, ArithmeticOperator.Multiplication, expresison);
        }

        public ArithmeticExpression DivideBy(SQLExpression expresison)
        {
            return new ArithmeticExpression(this, ArithmeticOperator.Division, expresison);
        }

        public ArithmeticExpression Modulo(SQLExpression expresison)
        {
            return new ArithmeticExpression(this, ArithmeticOperator.Modulus, expresison);
        }

        /// <summary>
        /// These operators are chosen only when an operand is already an SQLExpression, and the
        /// other side converts implicitly. So col + 1 builds a node, but 1 + 2 stays plain integer
        /// addition.
        /// </summary>
        public static SQLExpression operator +(SQLExpression left, SQLExpression right) => left.Plus(right);

        public static SQLExpression operator -(SQLExpression left, SQLExpression right) => left.Minus(right);

        public static SQLExpression operator *(SQLExpression left, SQLExpression right) => left.MultiplyBy(right);

        public static SQLExpression operator /(SQLExpression left, SQLExpression right) => left.DivideBy(right);

        public static SQLExpression operator %(SQLExpression left, SQLExpression right) => left.Modulo(right);

        /// <summary>
        /// Comparisons return Predicate, the type Case.When takes, so they can feed a searched CASE
        /// directly.
        /// </summary>
        public Predicate IsEqualTo(SQLExpression expression)
        {
            return new BinaryExpression(this, ComparisonOperator.Equal, expression);
        }

        public Predicate IsNotEqualTo(SQLExpression expression)
        {
            return new BinaryExpression(this, ComparisonOperator.NotEqual, expression);
        }

        public Predicate IsGreaterThan(SQLExpression expression)
        {
            return new BinaryExpression(this, ComparisonOperator.GreaterThan, expression);
        }

        public Predicate IsGreaterThanOrEqualTo(SQLExpression expression)
        {
            return new BinaryExpression(this, ComparisonOperator.GreaterThanOrEqual, expression);
        }

        public Predicate IsLessThan(SQLExpression expression)
        {
            return new BinaryExpression(this, ComparisonOperator.LessThan, expression);
        }

        public Predicate IsLessThanOrEqualTo(SQLExpression expression)
        {
            return new BinaryExpression(this, ComparisonOperator.LessThanOrEqual, expression);
        }

        public Predicate Like(SQLExpression pattern)
        {
            return new BinaryExpression(this, ComparisonOperator.Like, pattern);
        }

        public Predicate NotLike(SQLExpression pattern)
        {
            return new BinaryExpression(this, ComparisonOperator.NotLike, pattern);
        }

        /// <summary>
        /// IsNull and IsNotNull share one node type and differ only in the flag they pass: true and
        /// false respectively.
        /// </summary>
        public Predicate IsNull()
        {
            return new IsNullExpression(this, true);
        }

        public Predicate IsNotNull()
        {
            return new IsNullExpression(this, false);
        }

        /// <summary>
        /// EqualTo builds the same Assign node as Assign, not a comparison. IsEqualTo is the one
        /// that yields a predicate.
        /// </summary>
        public AssignmentExpression EqualTo(SQLExpression expression)
        {
            return new AssignmentExpression(this, AssignmentOperator.Assign, expression);
        }

        public AssignmentExpression Assign(SQLExpression expression)
        {
            return new AssignmentExpression(this, AssignmentOperator.Assign, expression);
        }

        public AssignmentExpression AddAndAssign(SQLExpression expression)
        {
            return new AssignmentExpression(this, AssignmentOperator.AddAndAssign, expression);
        }

        public AssignmentExpression SubtractAndAssign(SQLExpression expression)
        {
            return new AssignmentExpression(this, AssignmentOperator.SubtractAndAssign, expression);
        }

        public AssignmentExpression MultiplyAndAssign(SQLExpression expression)
        {
            return new AssignmentExpression(this, AssignmentOperator.MultiplyAndAssign, expression);
        }

        public AssignmentExpression DivideAndAssign(SQLExpression expression)
        {
            return new AssignmentExpression(this, AssignmentOperator.DivideAndAssign, expression);
        }

        public AssignmentExpression ModuloAndAssign(SQLExpression expression)
        {
            return new AssignmentExpression(this, AssignmentOperator.ModuloAndAssign, expression);
        }

        public AssignmentExpression BitwiseAndAndAssign(SQLExpression expression)
        {
            return new AssignmentExpression(this, AssignmentOperator.BitwiseAndAndAssign, expression);
        }

        public AssignmentExpression BitwiseOrAndAssign(SQLExpression expression)
        {
            return new AssignmentExpression(this, AssignmentOperator.BitwiseOrAndAssign, expression);
        }

        public AssignmentExpression BitwiseXorAndAssign(SQLExpression expression)
        {
            return new AssignmentExpression(this, AssignmentOperator.BitwiseXorAndAssign, expression);
        }

        /// <summary>
        /// Joins only the arguments that hold a value, with commas. Present "a", absent, present
        /// "b" gives "a, b", and all absent gives an empty string.
        /// </summary>
        protected string ChooseArguments(params Maybe<string>[] arguments)
        {
            return string.Join(", ", arguments.Choose());
        }

        public override string ToString() => this.SQL;

        /// <summary>
        /// bool becomes a BooleanExpression, while byte, short, ushort, int, uint and long each
        /// become an IntegerExpression.
        /// </summary>
        public static implicit operator SQLExpression(bool value) => new BooleanExpression(value);

        public static implicit operator SQLExpression(byte value) => new IntegerExpression(value);

        public static implicit operator SQLExpression(short value) => new IntegerExpression(value);

        public static implicit operator SQLExpression(ushort value) => new IntegerExpression(value);

        public static implicit operator SQLExpression(int value) => new IntegerExpression(value);

        public static implicit operator SQLExpression(uint value) => new IntegerExpression(value);

        public static implicit operator SQLExpression(long value) => new IntegerExpression(value);

        /// <summary>
        /// A string converts to an Identifier, not a string literal. So col.IsEqualTo("x") compares
        /// against the name [x], and an invalid string throws through Identifier's conversion.
        /// </summary>
        public static implicit operator SQLExpression(string value) => (Identifier)value;

        /// <summary>
        /// DateTime and Guid each map to their own literal node type.
        /// </summary>
        public static implicit operator SQLExpression(DateTime value) => new DateTimeExpression(value);

        public static implicit operator SQLExpression(Guid value) => new UniqueIdentifierExpression(value);
    }
}
