// Stand-in for the cloud OData service's query engine: parses and evaluates the $filter forms the
// add-in sends (eq, and, startswith, any with a lambda, string/number/null literals).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace CloudService
{
    /// <summary>What a filter is evaluated against: the entity, the lambda variables in scope, and
    /// a resolver that lists an entity's navigation (e.g. a line group's Drawings rows).</summary>
    internal sealed class FilterScope
    {
        public JObject Entity;
        public Dictionary<string, JToken> Vars = new Dictionary<string, JToken>();
        public Func<JObject, string, IEnumerable<JObject>> Navigate;
    }

    /// <summary>A recursive-descent parser that turns a $filter text into a predicate.</summary>
    internal sealed class ODataFilter
    {
        private struct Tok
        {
            public char Kind; // 's' string, 'n' number, 'i' identifier, 'p' punctuation
            public string Text;
        }

        private readonly List<Tok> m_toks = new List<Tok>();
        private int m_pos;

        private ODataFilter(string text)
        {
            for (int i = 0; i < text.Length;)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c))
                    i++;
                else if (c == '\'')
                    m_toks.Add(new Tok { Kind = 's', Text = ReadQuoted(text, ref i) });
                else if (char.IsDigit(c) || (c == '-' && i + 1 < text.Length && char.IsDigit(text[i + 1])))
                {
                    int start = i++;
                    while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.'))
                        i++;
                    m_toks.Add(new Tok { Kind = 'n', Text = text.Substring(start, i - start) });
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    int start = i;
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_'))
                        i++;
                    m_toks.Add(new Tok { Kind = 'i', Text = text.Substring(start, i - start) });
                }
                else if ("()/,:".IndexOf(c) >= 0)
                {
                    m_toks.Add(new Tok { Kind = 'p', Text = c.ToString() });
                    i++;
                }
                else
                    throw new FormatException("Unexpected character '" + c + "' in $filter");
            }
        }

        /// <summary>Parses a filter; throws FormatException on text outside the grammar.</summary>
        public static Func<FilterScope, bool> Parse(string text)
        {
            var parser = new ODataFilter(text);
            var expr = parser.And();
            if (parser.m_pos != parser.m_toks.Count)
                throw new FormatException("Unexpected '" + parser.m_toks[parser.m_pos].Text + "' in $filter");
            return s => Truth(expr(s));
        }

        /// <summary>Reads a single-quoted literal starting at text[i] ('' is a quote) and moves i past it.</summary>
        public static string ReadQuoted(string text, ref int i)
        {
            var sb = new StringBuilder();
            for (i++; ; i++)
            {
                if (i >= text.Length)
                    throw new FormatException("Unterminated string literal");
                if (text[i] == '\'')
                {
                    if (i + 1 < text.Length && text[i + 1] == '\'')
                        i++;
                    else
                    {
                        i++;
                        return sb.ToString();
                    }
                }
                sb.Append(text[i]);
            }
        }

        /// <summary>Orders two values: null first, numerically when both read as numbers, else ordinal text.</summary>
        public static int Compare(object a, object b)
        {
            if (a == null || b == null)
                return a == null ? (b == null ? 0 : -1) : 1;
            double x, y;
            if (AsNumber(a, out x) && AsNumber(b, out y))
                return x.CompareTo(y);
            return string.CompareOrdinal(AsText(a), AsText(b));
        }

        /// <summary>The plain value of a JSON token: string, double, null, or the token itself for objects and arrays.</summary>
        public static object ValueOf(JToken t)
        {
            var v = t as JValue;
            if (v == null)
                return t;
            if (v.Type == JTokenType.Null || v.Type == JTokenType.Undefined)
                return null;
            if (v.Type == JTokenType.Integer || v.Type == JTokenType.Float)
                return Convert.ToDouble(v.Value, CultureInfo.InvariantCulture);
            return Convert.ToString(v.Value, CultureInfo.InvariantCulture);
        }

        private static bool AsNumber(object o, out double d)
        {
            d = 0;
            if (o is double)
            {
                d = (double)o;
                return true;
            }
            return o is string && double.TryParse((string)o, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out d);
        }

        private static string AsText(object o)
        {
            if (o is double)
                return ((double)o).ToString("R", CultureInfo.InvariantCulture);
            return o.ToString();
        }

        private static bool Truth(object o)
        {
            return o is bool && (bool)o;
        }

        private Func<FilterScope, object> And()
        {
            var left = Comparison();
            while (Accept("and", 'i'))
            {
                var a = left;
                var b = Comparison();
                left = s => Truth(a(s)) && Truth(b(s));
            }
            return left;
        }

        private Func<FilterScope, object> Comparison()
        {
            var left = Primary();
            // Only eq and "and" are understood. OData's or, ne, gt, lt, ge, le and not, and
            // parentheses used for grouping, end in a FormatException here, which Handle answers
            // with 400.
            if (Accept("eq", 'i'))
            {
                var right = Primary();
                // Comparison here is looser than OData's typed eq: '1' eq '1.0' and '10' eq 10 are
                // both true because number-like strings compare numerically.
                return s => Compare(left(s), right(s)) == 0;
            }
            return left;
        }

        private Func<FilterScope, object> Primary()
        {
            Tok t = Next();
            if (t.Kind == 's')
                return s => t.Text;
            if (t.Kind == 'n')
            {
                object number = double.Parse(t.Text, CultureInfo.InvariantCulture);
                return s => number;
            }
            if (t.Kind != 'i')
                throw new FormatException("Unexpected '" + t.Text + "' in $filter");
            if (t.Text == "null")
                return s => null;
            if (Accept("("))
            {
                // startswith is the only function accepted; other OData functions such as contains
                // or endswith are rejected with a FormatException.
                if (t.Text != "startswith")
                    throw new FormatException("Unknown function '" + t.Text + "' in $filter");
                var a = Primary();
                Expect(",");
                var b = Primary();
                Expect(")");
                return s =>
                {
                    object x = a(s), y = b(s);
                    return x != null && y != null && AsText(x).StartsWith(AsText(y), StringComparison.Ordinal);
                };
            }
            var names = new List<string> { t.Text };
            while (Accept("/"))
            {
                Tok n = Next();
                if (n.Kind != 'i')
                    throw new FormatException("Property name expected after '/' in $filter");
                if (n.Text == "any" && Accept("("))
                    return Any(names);
                names.Add(n.Text);
            }
            return s => ValueOf(Resolve(s, names));
        }

        /// <summary>Parses the rest of "path/any(v: body)".</summary>
        private Func<FilterScope, object> Any(List<string> path)
        {
            Tok v = Next();
            if (v.Kind != 'i')
                throw new FormatException("Lambda variable expected in any()");
            string variable = v.Text;
            Expect(":");
            var body = And();
            Expect(")");
            return s =>
            {
                JObject parent = path.Count == 1 ? s.Entity : Resolve(s, path.Take(path.Count - 1).ToList()) as JObject;
                if (parent == null)
                    return false;
                foreach (JObject item in s.Navigate(parent, path[path.Count - 1]))
                {
                    s.Vars[variable] = item;
                    bool hit = Truth(body(s));
                    s.Vars.Remove(variable);
                    if (hit)
                        return true;
                }
                return false;
            };
        }

        /// <summary>Follows a property path from a lambda variable or, failing that, from the entity.</summary>
        private static JToken Resolve(FilterScope s, List<string> names)
        {
            JToken cur;
            int i = 0;
            if (s.Vars.TryGetValue(names[0], out cur))
                i = 1;
            else
                cur = s.Entity;
            for (; i < names.Count && cur != null; i++)
                cur = (cur as JObject)?[names[i]];
            return cur;
        }

        private Tok Next()
        {
            if (m_pos >= m_toks.Count)
                throw new FormatException("Unexpected end of $filter");
            return m_toks[m_pos++];
        }

        /// <summary>Moves past the next token when it is the given punctuation (or, with kind 'i', word).</summary>
        private bool Accept(string text, char kind = 'p')
        {
            bool hit = m_pos < m_toks.Count && m_toks[m_pos].Kind == kind && m_toks[m_pos].Text == text;
            if (hit)
                m_pos++;
            return hit;
        }

        private void Expect(string punct)
        {
            if (!Accept(punct))
                throw new FormatException("'" + punct + "' expected in $filter");
        }
    }
}
