/*
 * Decides whether two expression trees are built alike, and hashes trees so that equal ones agree,
 * which lets a tree key a dictionary. Equals walks both trees together in a fresh Comparison, and
 * GetHashCode walks one tree in a fresh Hasher. Each records lambda parameters as it enters
 * lambdas, so a parameter is identified by its position among them rather than by the object.
 * Equal trees hash the same because the Hasher uses only properties the Comparison also checks.
 * Different trees may still share a hash.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Shared.Expressions
{
    /// <summary>
    /// Structural equality of expression trees: two trees are equal when they have the same shape,
    /// node types, result types, members, methods and constant values. Lambda parameters are matched
    /// by their position, so x => x.A equals y => y.A. Lets expressions be dictionary keys.
    /// </summary>
    public sealed class ExpressionEqualityComparer : IEqualityComparer<Expression>
    {
        /// <summary>
        /// One shared instance serves every caller; it keeps no state of its own, since each call
        /// builds its own walker.
        /// </summary>
        public static ExpressionEqualityComparer Instance { get; } = new ExpressionEqualityComparer();

        public bool Equals(Expression x, Expression y)
        {
            // A new Comparison per call starts with empty parameter lists, so lambdas seen in one
            // comparison cannot affect the next.
            return new Comparison().AreEqual(x, y);
        }

        public int GetHashCode(Expression obj)
        {
            return new Hasher().Hash(obj);
        }

        private sealed class Comparison
        {
            /// <summary>
            /// Parameters of every lambda entered so far, with the left and right trees kept in
            /// step: the same index on both sides pairs a parameter of x with its counterpart in y.
            /// </summary>
            private readonly List<ParameterExpression> _leftParameters = new List<ParameterExpression>();
            private readonly List<ParameterExpression> _rightParameters = new List<ParameterExpression>();

            public bool AreEqual(Expression x, Expression y)
            {
                // Covers two nulls and the same tree passed twice.
                if (ReferenceEquals(x, y)) return true;
                if (x == null || y == null) return false;
                // The casts below depend on this check: a matching node type means y is the same
                // kind of node as x, and a matching Type is all a DefaultExpression needs.
                if (x.NodeType != y.NodeType || x.Type != y.Type) return false;

                switch (x)
                {
                    case BinaryExpression bx:
                        var by = (BinaryExpression)y;
                        // Method carries a user-defined operator and Conversion a coalesce or
                        // compound-assignment lambda; when both sides are null they match through
                        // the reference check.
                        return bx.Method == by.Method && bx.IsLiftedToNull == by.IsLiftedToNull
                            && AreEqual(bx.Left, by.Left) && AreEqual(bx.Right, by.Right) && AreEqual(bx.Conversion, by.Conversion);
                    case UnaryExpression ux:
                        var uy = (UnaryExpression)y;
                        return ux.Method == uy.Method && AreEqual(ux.Operand, uy.Operand);
                    case ConstantExpression cx:
                        return ConstantsEqual(cx.Value, ((ConstantExpression)y).Value);
                    case ParameterExpression px:
                        return ParametersEqual(px, (ParameterExpression)y);
                    case MemberExpression mx:
                        var my = (MemberExpression)y;
                        // Expression is null for a static member, and two nulls match.
                        return mx.Member == my.Member && AreEqual(mx.Expression, my.Expression);
                    case MethodCallExpression cx2:
                        var cy = (MethodCallExpression)y;
                        return cx2.Method == cy.Method && AreEqual(cx2.Object, cy.Object) && AllEqual(cx2.Arguments, cy.Arguments);
                    case LambdaExpression lx:
                        var ly = (LambdaExpression)y;
                        if (lx.Parameters.Count != ly.Parameters.Count) return false;
                        // Parameters must agree in type at each position, since they are matched
                        // by position, not by name.
                        if (lx.Parameters.Where((p, i) => p.Type != ly.Parameters[i].Type).Any()) return false;
                        // Both lists grow by the same count here, so parameter i of lx and
                        // parameter i of ly land at the same index.
                        _leftParameters.AddRange(lx.Parameters);
                        _rightParameters.AddRange(ly.Parameters);
                        return AreEqual(lx.Body, ly.Body);
                    case ConditionalExpression qx:
                        var qy = (ConditionalExpression)y;
                        return AreEqual(qx.Test, qy.Test) && AreEqual(qx.IfTrue, qy.IfTrue) && AreEqual(qx.IfFalse, qy.IfFalse);
                    case NewExpression nx:
                        var ny = (NewExpression)y;
                        return nx.Constructor == ny.Constructor && AllEqual(nx.Arguments, ny.Arguments)
                            && (nx.Members ?? Enumerable.Empty<MemberInfo>()).SequenceEqual(ny.Members ?? Enumerable.Empty<MemberInfo>());
                    case NewArrayExpression ax:
                        return AllEqual(ax.Expressions, ((NewArrayExpression)y).Expressions);
                    case TypeBinaryExpression tx:
                        var ty = (TypeBinaryExpression)y;
                        return tx.TypeOperand == ty.TypeOperand && AreEqual(tx.Expression, ty.Expression);
                    case InvocationExpression ix:
                        var iy = (InvocationExpression)y;
                        return AreEqual(ix.Expression, iy.Expression) && AllEqual(ix.Arguments, iy.Arguments);
                    case MemberInitExpression mix:
                        var miy = (MemberInitExpression)y;
                        return AreEqual(mix.NewExpression, miy.NewExpression) && BindingsEqual(mix.Bindings, miy.Bindings);
                    case ListInitExpression lix:
                        var liy = (ListInitExpression)y;
                        return AreEqual(lix.NewExpression, liy.NewExpression) && InitializersEqual(lix.Initializers, liy.Initializers);
                    case IndexExpression ixx:
                        var ixy = (IndexExpression)y;
                        return ixx.Indexer == ixy.Indexer && AreEqual(ixx.Object, ixy.Object) && AllEqual(ixx.Arguments, ixy.Arguments);
                    case DefaultExpression _:
                        return true;
                    default:
                        // Node kinds that expression lambdas can't hold (blocks, loops...) compare by reference.
                        return false;
                }
            }

            private bool ParametersEqual(ParameterExpression x, ParameterExpression y)
            {
                // LastIndexOf finds the innermost lambda that binds the parameter. For x => y =>
                // x.A against a => b => a.A, x sits at index 0 on the left and a at index 0 on the
                // right, so they match.
                var left = _leftParameters.LastIndexOf(x);
                var right = _rightParameters.LastIndexOf(y);
                // When only one side is bound, its index differs from the other side's -1, so a
                // bound parameter never equals a free one.
                if (left >= 0 || right >= 0) return left == right;
                // Parameters outside every lambda fall back to comparing names.
                return x.Name == y.Name;
            }

            private bool AllEqual(IReadOnlyList<Expression> x, IReadOnlyList<Expression> y)
            {
                if (x.Count != y.Count) return false;
                for (var i = 0; i < x.Count; i++)
                {
                    if (!AreEqual(x[i], y[i])) return false;
                }
                return true;
            }

            private bool BindingsEqual(IReadOnlyList<MemberBinding> x, IReadOnlyList<MemberBinding> y)
            {
                if (x.Count != y.Count) return false;
                for (var i = 0; i < x.Count; i++)
                {
                    // Binding kind and target member must agree before the kind-specific parts are
                    // compared.
                    if (x[i].BindingType != y[i].BindingType || x[i].Member != y[i].Member) return false;
                    switch (x[i])
                    {
                        case MemberAssignment ax:
                            if (!AreEqual(ax.Expression, ((MemberAssignment)y[i]).Expression)) return false;
                            break;
                        case MemberMemberBinding mx:
                            if (!BindingsEqual(mx.Bindings, ((MemberMemberBinding)y[i]).Bindings)) return false;
                            break;
                        case MemberListBinding lx:
                            if (!InitializersEqual(lx.Initializers, ((MemberListBinding)y[i]).Initializers)) return false;
                            break;
                    }
                }
                return true;
            }

            private bool InitializersEqual(IReadOnlyList<ElementInit> x, IReadOnlyList<ElementInit> y)
            {
                if (x.Count != y.Count) return false;
                for (var i = 0; i < x.Count; i++)
                {
                    // Each initializer must call the same Add method with equal arguments, in the
                    // same order.
                    if (x[i].AddMethod != y[i].AddMethod || !AllEqual(x[i].Arguments, y[i].Arguments)) return false;
                }
                return true;
            }

            private static bool ConstantsEqual(object x, object y)
            {
                // A captured list or array compares element by element, so two separate lists
                // holding 1 and 2 are equal; strings are enumerable but go to Equals.
                if (x is IEnumerable ex && y is IEnumerable ey && !(x is string))
                {
                    return ex.Cast<object>().SequenceEqual(ey.Cast<object>());
                }
                return Equals(x, y);
            }
        }

        private sealed class Hasher
        {
            /// <summary>
            /// Lambda parameters in the order lambdas are entered, as in the Comparison's lists, so
            /// equal trees give each parameter the same index.
            /// </summary>
            private readonly List<ParameterExpression> _parameters = new List<ParameterExpression>();

            public int Hash(Expression expression)
            {
                if (expression == null) return 0;
                unchecked
                {
                    // Node kind and result type seed every hash; these are the same two facts the
                    // Comparison checks first.
                    var hash = ((int)expression.NodeType * 397) ^ expression.Type.GetHashCode();
                    switch (expression)
                    {
                        case BinaryExpression b:
                            return Combine(hash, Hash(b.Left), Hash(b.Right));
                        case UnaryExpression u:
                            return Combine(hash, Hash(u.Operand));
                        case ConstantExpression c:
                            // Collection constants add 0, because lists with equal elements could
                            // otherwise hash differently; a string keeps its own hash.
                            return Combine(hash, c.Value is string || !(c.Value is IEnumerable) ? (c.Value?.GetHashCode() ?? 0) : 0);
                        case ParameterExpression p:
                            var index = _parameters.LastIndexOf(p);
                            // A bound parameter hashes by its position, so x => x.A and y => y.A
                            // agree; a free one hashes by name, just as it compares.
                            return Combine(hash, index >= 0 ? index : (p.Name?.GetHashCode() ?? 0));
                        case MemberExpression m:
                            return Combine(hash, m.Member.GetHashCode(), Hash(m.Expression));
                        case MethodCallExpression call:
                            return Combine(hash, call.Method.GetHashCode(), Hash(call.Object), HashAll(call.Arguments));
                        case LambdaExpression l:
                            _parameters.AddRange(l.Parameters);
                            // Parameters are added before the body is hashed, so references inside
                            // the body find their index.
                            return Combine(hash, l.Parameters.Count, Hash(l.Body));
                        case ConditionalExpression q:
                            return Combine(hash, Hash(q.Test), Hash(q.IfTrue), Hash(q.IfFalse));
                        case NewExpression n:
                            // Constructor is null for a value type created without arguments, and
                            // then hashes as 0.
                            return Combine(hash, n.Constructor?.GetHashCode() ?? 0, HashAll(n.Arguments));
                        case NewArrayExpression a:
                            return Combine(hash, HashAll(a.Expressions));
                        case TypeBinaryExpression t:
                            return Combine(hash, t.TypeOperand.GetHashCode(), Hash(t.Expression));
                        case InvocationExpression i:
                            return Combine(hash, Hash(i.Expression), HashAll(i.Arguments));
                        case MemberInitExpression mi:
                            // Only the binding count is used; equal trees have equal counts, and
                            // finer differences are left to Equals.
                            return Combine(hash, Hash(mi.NewExpression), mi.Bindings.Count);
                        case ListInitExpression li:
                            return Combine(hash, Hash(li.NewExpression), li.Initializers.Count);
                        default:
                            return hash;
                    }
                }
            }

            private int HashAll(IEnumerable<Expression> expressions)
            {
                // Starts at 17, so an empty list still adds a fixed value to its parent.
                var hash = 17;
                foreach (var expression in expressions)
                {
                    hash = Combine(hash, Hash(expression));
                }
                return hash;
            }

            private static int Combine(params int[] values)
            {
                unchecked
                {
                    var hash = 17;
                    foreach (var value in values)
                    {
                        // Example: Combine(5, 3) gives (17 * 31 + 5) * 31 + 3 = 16495.
                        hash = hash * 31 + value;
                    }
                    return hash;
                }
            }
        }
    }
}
