// Part of the in-memory Excel stand-in (Microsoft.Office.Interop.Excel): formulas and shown
// text. A formula is worked out when its cell is read: numbers, text, cell and range references
// (on the same sheet), + - * / and the functions the add-in writes (SUM, AVERAGE, COUNT, COUNTA,
// COUNTBLANK, MAX, MIN, NOW); anything else gives the host's #NAME? error. Numbers are shown
// through their number format.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Works out a formula in two passes: one regex splits the text after its leading sign into
    /// tokens, and a recursive descent parser turns them straight into a value (Expression handles
    /// + and -, Term handles * and /, Factor handles single values and brackets, Function handles
    /// calls). Errors travel as FormulaError and come back as error text. Shift moves relative
    /// references, and Display turns a value and its number format into shown text.
    /// </summary>
    internal static class Calc
    {
        /// <summary>
        /// TRUE and FALSE, numbers written as .5, sheet-qualified or whole-column references, and
        /// the ^, &amp;, % and comparison operators match no token here and give #NAME?, whereas
        /// Excel reads them all.
        /// </summary>
        private static readonly Regex Token = new Regex(
            @"\s*(?:(?<str>""(?:[^""]|"""")*"")|(?<ref>\$?[A-Za-z]{1,3}\$?\d+(?::\$?[A-Za-z]{1,3}\$?\d+)?)(?![A-Za-z0-9_(])|(?<num>\d+(?:\.\d+)?(?:[Ee][+-]?\d+)?)|(?<fn>[A-Za-z][A-Za-z0-9\.]*)\s*\(|(?<op>[-+*/(),]))");

        [ThreadStatic]
        private static int _depth;

        public static object Evaluate(Worksheet sheet, string formula)
        {
            // Once more than 64 evaluations are nested on this thread, the innermost gives 0;
            // Excel instead works out long chains of references that are not circular in full.
            if (_depth > 64)
            {
                return 0d;
            }
            _depth++;
            try
            {
                var tokens = new List<Match>();
                int at = 1;
                while (at < formula.Length)
                {
                    Match m = Token.Match(formula, at);
                    if (!m.Success || m.Index != at)
                    {
                        if (formula.Substring(at).Trim().Length == 0)
                        {
                            break;
                        }
                        return "#NAME?";
                    }
                    tokens.Add(m);
                    at += m.Length;
                }
                int pos = 0;
                object result = new Parser(sheet, tokens).Expression(ref pos);
                return pos == tokens.Count ? result : "#NAME?";
            }
            catch (FormulaError e)
            {
                return e.Message;
            }
            finally
            {
                _depth--;
            }
        }

        private sealed class FormulaError : Exception
        {
            public FormulaError(string code) : base(code)
            {
            }
        }

        private sealed class Parser
        {
            private readonly Worksheet _sheet;
            private readonly List<Match> _tokens;

            public Parser(Worksheet sheet, List<Match> tokens)
            {
                _sheet = sheet;
                _tokens = tokens;
            }

            private bool IsOp(int pos, string op) => pos < _tokens.Count && _tokens[pos].Groups["op"].Value == op;

            public object Expression(ref int pos)
            {
                object left = Term(ref pos);
                while (IsOp(pos, "+") || IsOp(pos, "-"))
                {
                    bool plus = IsOp(pos++, "+");
                    double a = Number(left), b = Number(Term(ref pos));
                    left = plus ? a + b : a - b;
                }
                return left;
            }

            private object Term(ref int pos)
            {
                object left = Factor(ref pos);
                while (IsOp(pos, "*") || IsOp(pos, "/"))
                {
                    bool times = IsOp(pos++, "*");
                    double a = Number(left), b = Number(Factor(ref pos));
                    if (!times && b == 0)
                    {
                        throw new FormulaError("#DIV/0!");
                    }
                    left = times ? a * b : a / b;
                }
                return left;
            }

            private object Factor(ref int pos)
            {
                if (pos >= _tokens.Count)
                {
                    throw new FormulaError("#NAME?");
                }
                Match t = _tokens[pos++];
                if (t.Groups["op"].Value == "-")
                {
                    return -Number(Factor(ref pos));
                }
                if (t.Groups["op"].Value == "(")
                {
                    object inner = Expression(ref pos);
                    if (!IsOp(pos++, ")"))
                    {
                        throw new FormulaError("#NAME?");
                    }
                    return inner;
                }
                if (t.Groups["num"].Success)
                {
                    return double.Parse(t.Groups["num"].Value, CultureInfo.InvariantCulture);
                }
                if (t.Groups["str"].Success)
                {
                    string s = t.Groups["str"].Value;
                    return s.Substring(1, s.Length - 2).Replace("\"\"", "\"");
                }
                if (t.Groups["ref"].Success)
                {
                    List<object> values = RefValues(t.Groups["ref"].Value);
                    if (values.Count != 1)
                    {
                        throw new FormulaError("#VALUE!");
                    }
                    return values[0] ?? 0d;
                }
                return Function(t.Groups["fn"].Value.ToUpperInvariant(), ref pos);
            }

            private List<object> RefValues(string reference)
            {
                Area a = Xl.Parse(reference, out _)[0];
                var values = new List<object>();
                for (int r = a.R1; r <= a.R2; r++)
                {
                    for (int c = a.C1; c <= a.C2; c++)
                    {
                        values.Add(_sheet.Read(r, c, true));
                    }
                }
                return values;
            }

            private object Function(string name, ref int pos)
            {
                // Each argument is a reference (all its cells) or a single value.
                var args = new List<(bool isRef, List<object> values)>();
                while (!IsOp(pos, ")"))
                {
                    if (pos < _tokens.Count && _tokens[pos].Groups["ref"].Success && (IsOp(pos + 1, ",") || IsOp(pos + 1, ")")))
                    {
                        args.Add((true, RefValues(_tokens[pos++].Groups["ref"].Value)));
                    }
                    else
                    {
                        args.Add((false, new List<object> { Expression(ref pos) }));
                    }
                    if (IsOp(pos, ","))
                    {
                        pos++;
                    }
                    else if (!IsOp(pos, ")"))
                    {
                        throw new FormulaError("#NAME?");
                    }
                }
                pos++;
                // Error text in referenced cells is not a double, so SUM, AVERAGE, MAX and MIN
                // over a range skip it, whereas Excel passes the error on.
                IEnumerable<double> numbers = args.SelectMany(a => a.isRef ? a.values.OfType<double>() : a.values.Select(Number));
                switch (name)
                {
                    case "SUM":
                        return numbers.Sum();
                    case "AVERAGE":
                        List<double> list = numbers.ToList();
                        return list.Count == 0 ? throw new FormulaError("#DIV/0!") : (object)list.Average();
                    case "COUNT":
                        return (double)args.Sum(a => a.values.Count(v => v is double));
                    case "COUNTA":
                        return (double)args.Sum(a => a.values.Count(v => v != null));
                    case "COUNTBLANK":
                        return (double)args.Sum(a => a.values.Count(v => v == null || "".Equals(v)));
                    case "MAX":
                        return numbers.DefaultIfEmpty(0).Max();
                    case "MIN":
                        return numbers.DefaultIfEmpty(0).Min();
                    case "NOW":
                        return DateTime.Now.ToOADate();
                    default:
                        throw new FormulaError("#NAME?");
                }
            }

            private static double Number(object value)
            {
                switch (value)
                {
                    case null:
                        return 0;
                    case double d:
                        return d;
                    case bool b:
                        return b ? 1 : 0;
                    case string s when double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double n):
                        return n;
                    case string s when s.StartsWith("#"):
                        throw new FormulaError(s);
                    default:
                        throw new FormulaError("#VALUE!");
                }
            }
        }

        /// <summary>
        /// The formula as written into a cell rows and columns away from the first: relative
        /// references move along, $-fixed parts stay.
        /// </summary>
        public static string Shift(string formula, int rows, int columns)
        {
            if (rows == 0 && columns == 0)
            {
                return formula;
            }
            var parts = Regex.Split(formula, @"(""(?:[^""]|"""")*"")");
            for (int i = 0; i < parts.Length; i += 2)
            {
                parts[i] = Regex.Replace(parts[i], @"(?<![A-Za-z0-9_])(\$?)([A-Za-z]{1,3})(\$?)(\d+)(?![A-Za-z0-9_(])", m =>
                    m.Groups[1].Value + (m.Groups[1].Value == "$" ? m.Groups[2].Value : Xl.ColumnLetters(Xl.ColumnNumber(m.Groups[2].Value) + columns))
                    + m.Groups[3].Value + (m.Groups[3].Value == "$" ? m.Groups[4].Value : (int.Parse(m.Groups[4].Value) + rows).ToString()));
            }
            return string.Concat(parts);
        }

        /// <summary>
        /// The text a cell shows. Numbers go through the number format (codes the .NET format
        /// string understands, Excel's escapes and fractions of a fixed denominator; bracketed
        /// parts such as colours or [DBNum1] are left out); "General", "@" or an unreadable format
        /// show the number plainly. Text goes through the format's text section.
        /// </summary>
        private static bool Meets(double d, string op, double n)
        {
            switch (op)
            {
                case "=": return d == n;
                case "<>": return d != n;
                case "<": return d < n;
                case ">": return d > n;
                case "<=": return d <= n;
                default: return d >= n;
            }
        }

        public static string Display(object value, string format)
        {
            switch (value)
            {
                case null:
                    return "";
                case bool b:
                    return b ? "TRUE" : "FALSE";
                case DateTime date:
                    // A DateTime is always shown as year/month/day and its number format is
                    // ignored, whereas Excel shows a date through the cell's format.
                    return date.ToString("yyyy/M/d", CultureInfo.InvariantCulture);
                case double d:
                    if (!string.IsNullOrEmpty(format) && format != "General" && format != "@")
                    {
                        try
                        {
                            // Sections with a condition such as [=1] or [>0] apply to the values
                            // that meet it; a value that meets none is shown as General.
                            string[] sections = Sections(format);
                            Match cond = null;
                            string section = sections.FirstOrDefault(sec => !(cond = Regex.Match(sec, @"^\[(<=|>=|<>|=|<|>)(-?[\d.]+)\]")).Success || Meets(d, cond.Groups[1].Value, double.Parse(cond.Groups[2].Value, CultureInfo.InvariantCulture)));
                            if (section != null || !sections.Any(sec => sec.StartsWith("[") && Regex.IsMatch(sec, @"^\[(<=|>=|<>|=|<|>)")))
                            {
                                string net = Regex.Replace(section == null || !cond.Success ? format : section, @"\[[^\]]*\]|_.|\*.", "");
                                // Excel's ! escapes a character as \ does; ' is a plain character.
                                net = Regex.Replace(net, @"!(.)|'", m => "\\" + (m.Groups[1].Success ? m.Groups[1].Value : "'"));
                                Match fraction = Regex.Match(net, @"^#*\?+/(\d+)$");
                                if (fraction.Success)
                                {
                                    return Fraction(d, int.Parse(fraction.Groups[1].Value));
                                }
                                // G/通用格式 is General in Chinese; a format of one text section
                                // shows numbers as General.
                                if (net != "G/通用格式" && !(sections.Length == 1 && net.Contains("@")))
                                {
                                    // Date and time codes such as yyyy or h:mm mean nothing in a
                                    // .NET numeric format, so they come out as literal letters
                                    // here rather than as the date Excel would show.
                                    return d.ToString(net, CultureInfo.InvariantCulture);
                                }
                            }
                        }
                        catch (FormatException)
                        {
                        }
                    }
                    return Math.Abs(d) < 1e11 ? d.ToString("0.#########", CultureInfo.InvariantCulture) : d.ToString("0.#####E+00", CultureInfo.InvariantCulture);
                case string text:
                    // Text goes through the format's text section: the fourth, or the only one holding @.
                    string[] parts = Sections(format);
                    string textSection = parts.Length == 4 ? parts[3] : parts.Length == 1 && parts[0].Contains("@") ? parts[0] : null;
                    return textSection == null ? text : Regex.Replace(textSection, @"""([^""]*)""|[!\\](.)|@|\[[^\]]*\]|_.|\*.",
                        m => m.Value == "@" ? text : m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        private static string[] Sections(string format) => Regex.Split(format ?? "", @";(?=(?:[^""]*""[^""]*"")*[^""]*$)");

        /// <summary>A number in whole units and sixteenths or another fixed denominator, as "12345 11/16".</summary>
        private static string Fraction(double d, int denominator)
        {
            long parts = (long)Math.Round(Math.Abs(d) * denominator), whole = parts / denominator, numerator = parts % denominator;
            string text = (whole > 0 || numerator == 0 ? whole.ToString() : "") + (numerator > 0 ? (whole > 0 ? " " : "") + numerator + "/" + denominator : "");
            return (d < 0 ? "-" : "") + text;
        }
    }
}
