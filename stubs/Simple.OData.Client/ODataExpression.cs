// Replacement for the Simple.OData.Client library: turns member selectors and filter predicates
// into OData text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;

namespace Simple.OData.Client
{
    internal static class ODataExpression
    {
        /// <summary>The member chain of a selector such as p =&gt; p.Drawings, as "Drawings".</summary>
        public static string MemberPath(Expression body, ParameterExpression root)
        {
            var names = new List<string>();
            Expression e = StripConvert(body);
            while (e is MemberExpression member)
            {
                names.Insert(0, member.Member.Name);
                e = StripConvert(member.Expression);
            }
            if (e != root || names.Count == 0)
                throw new NotSupportedException("Expected a member of the lambda parameter: " + body);
            return string.Join("/", names);
        }

        /// <summary>
        /// Writes a predicate as an OData $filter, e.g. p =&gt; p.Type.StartsWith(x) &amp;&amp; p.Name == y
        /// gives "startswith(Type,'x') and Name eq 'y'". Parts that do not use a lambda parameter
        /// are evaluated and written as literals.
        /// </summary>
        public static string ToFilter(LambdaExpression filter)
        {
            return Write(filter.Body, filter.Parameters[0]);
        }

        private static string Write(Expression e, ParameterExpression root)
        {
            if (!UsesParameter(e))
                return Literal(Evaluate(e));
            e = StripConvert(e);
            if (e is BinaryExpression binary)
            {
                string op;
                switch (binary.NodeType)
                {
                    case ExpressionType.Equal: op = "eq"; break;
                    case ExpressionType.AndAlso: op = "and"; break;
                    // Only == and && are written here; any other operator throws
                    // NotSupportedException. The library's typed filters also translate operators
                    // such as !=, || and the comparisons.
                    default: throw new NotSupportedException("Unsupported operator in filter: " + binary.NodeType);
                }
                return string.Format("{0} {1} {2}", Write(binary.Left, root), op, Write(binary.Right, root));
            }
            if (e is MethodCallExpression call)
            {
                // Of the method calls, only instance StartsWith and Enumerable.Any with a
                // predicate are translated; other calls fall through to Path and throw unless they
                // are a dictionary indexer. The library also knows string functions such as
                // Contains and EndsWith.
                if (call.Method.Name == "StartsWith" && call.Object != null && call.Arguments.Count == 1)
                    return string.Format("startswith({0},{1})", Write(call.Object, root), Write(call.Arguments[0], root));
                if (call.Method.Name == "Any" && call.Method.DeclaringType == typeof(Enumerable) && call.Arguments.Count == 2)
                {
                    var lambda = (LambdaExpression)StripQuote(call.Arguments[1]);
                    string name = lambda.Parameters[0].Name;
                    return string.Format("{0}/any({1}:{2})", Write(call.Arguments[0], root), name, Write(lambda.Body, root));
                }
            }
            return Path(e, root);
        }

        /// <summary>
        /// A property path: "Name" on the filter's own parameter, "y/Id" on a lambda parameter of
        /// any(), and an indexer on a dictionary member (p.Properties["PnPType"]) addresses the
        /// open property "PnPType" of the entity.
        /// </summary>
        private static string Path(Expression e, ParameterExpression root)
        {
            e = StripConvert(e);
            if (e is ParameterExpression parameter)
                return parameter == root ? "" : parameter.Name;
            if (e is MemberExpression member)
                return Join(Path(member.Expression, root), member.Member.Name);
            if (e is MethodCallExpression call && call.Method.Name == "get_Item" && call.Object != null && call.Arguments.Count == 1)
            {
                string key = Convert.ToString(Evaluate(call.Arguments[0]), CultureInfo.InvariantCulture);
                Expression owner = StripConvert(call.Object);
                if (owner is MemberExpression dictionary)
                    owner = dictionary.Expression;
                return Join(Path(owner, root), key);
            }
            throw new NotSupportedException("Unsupported expression in filter: " + e);
        }

        private static string Join(string prefix, string name)
        {
            return prefix.Length == 0 ? name : prefix + "/" + name;
        }

        /// <summary>Writes a value as an OData literal by its runtime type.</summary>
        private static string Literal(object value)
        {
            if (value == null)
                return "null";
            if (value is byte || value is sbyte || value is short || value is ushort || value is int || value is uint
                || value is long || value is ulong || value is float || value is double || value is decimal)
                return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            return "'" + text.Replace("'", "''") + "'";
        }

        private static object Evaluate(Expression e)
        {
            if (e is ConstantExpression constant)
                return constant.Value;
            return Expression.Lambda<Func<object>>(Expression.Convert(e, typeof(object))).Compile()();
        }

        private static bool UsesParameter(Expression e)
        {
            var finder = new ParameterFinder();
            finder.Visit(e);
            return finder.Found;
        }

        private static Expression StripConvert(Expression e)
        {
            while (e != null && (e.NodeType == ExpressionType.Convert || e.NodeType == ExpressionType.ConvertChecked))
                e = ((UnaryExpression)e).Operand;
            return e;
        }

        private static Expression StripQuote(Expression e)
        {
            return e.NodeType == ExpressionType.Quote ? ((UnaryExpression)e).Operand : e;
        }

        private class ParameterFinder : ExpressionVisitor
        {
            public bool Found { get; private set; }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                Found = true;
                return node;
            }
        }
    }
}
