// Stand-in for SQL Server's dialect: rewrites the T-SQL forms that the module, the host and the
// install scripts use into SQLite SQL. String literals and comments are masked first, so the
// rewrites only see code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace SqlServer.StandIn
{
    internal static class TSql
    {
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
        const RegexOptions Opt = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
        static readonly Regex Literal = new Regex(@"(?<!\w)N'(?:[^']|'')*'|'(?:[^']|'')*'|--[^\n]*|/\*.*?\*/", Opt | RegexOptions.Singleline);
        static readonly Regex Placeholder = new Regex("\u0001(\\d+)\u0001");
        static readonly Regex IsoDate = new Regex(@"^'(\d{4}-\d\d-\d\d)[T ](\d\d:\d\d(?::\d\d(?:\.\d+)?)?)'$");
        static readonly Regex Identity = new Regex(@"\[?(\w+)\]?\s+\[?(?:big)?int(?:eger)?\]?(?:\s+NOT\s+NULL)?\s+IDENTITY\s*(?:\(\s*\d+\s*,\s*\d+\s*\))?(?:\s+NOT\s+NULL)?(?:\s+PRIMARY\s+KEY)?(?:\s+(?:NON)?CLUSTERED)?", Opt);
        static readonly Regex Top = new Regex(@"\bSELECT(\s+DISTINCT)?\s+TOP\s*(\(|\d+|@\w+)", Opt);
        static readonly Regex Compound = new Regex(@"\G(?:UNION|EXCEPT|INTERSECT)\b", Opt);
        static readonly Regex Token = new Regex(@"\w+|[();]");
        static readonly string[] Starts = { "INSERT", "UPDATE", "DELETE", "CREATE", "DROP", "ALTER" };
        static readonly string[] SetOps = { "UNION", "ALL", "EXCEPT", "INTERSECT" };

        public static string Rewrite(string sql)
        {
            var lits = new List<string>();
            string s = Literal.Replace(sql, m => m.Value[0] == '-' || m.Value[0] == '/' ? " " : Lit(lits, m.Value.TrimStart('N', 'n')));
            Func<string, string> now = mod => "(strftime(" + Lit(lits, "'%Y-%m-%d %H:%M:%f'") + "," + Lit(lits, "'now'") + mod + "))";
            string guid = "(" + string.Join("||" + Lit(lits, "'-'") + "||", new[] { 4, 2, 2, 2, 6 }.Select(n => "hex(randomblob(" + n + "))")) + ")";
            s = Regex.Replace(s, @"\bWITH\s*\(\s*NOLOCK\s*\)|\bSET\s+NOCOUNT\s+(?:ON|OFF)\b|\(\s*max\s*\)|\s*\b(?:TEXTIMAGE_)?ON\s+\[PRIMARY\]", "", Opt);
            s = Regex.Replace(s, @"(?<![\w.\]])\[?dbo\]?\.(?=[\[\w""])", "", Opt);
            s = Regex.Replace(s, @"\bISNULL\s*\(", "IFNULL(", Opt);
            s = Regex.Replace(s, @"\bLEN\s*\(", "LENGTH(", Opt);
            s = Regex.Replace(s, @"\bGETDATE\s*\(\s*\)", m => now("," + Lit(lits, "'localtime'")), Opt);
            s = Regex.Replace(s, @"\bGETUTCDATE\s*\(\s*\)", m => now(""), Opt);
            s = Regex.Replace(s, @"\bSCOPE_IDENTITY\s*\(\s*\)|@@IDENTITY\b", "last_insert_rowid()", Opt);
            s = Regex.Replace(s, @"@@ROWCOUNT\b", "changes()", Opt);
            s = Regex.Replace(s, @"\bnewid\s*\(\s*\)", m => LastAt(s, m.Index, @"\bORDER\s+BY\b") > LastAt(s, m.Index, @"\b(?:SELECT|VALUES|SET|DEFAULT|WHERE|FROM|ON)\b|;") ? "random()" : guid, Opt);
            s = Regex.Replace(s, @"\bOFFSET\s+(.+?)\s+ROWS?\s+FETCH\s+(?:NEXT|FIRST)\s+(.+?)\s+ROWS?\s+ONLY\b", "LIMIT $2 OFFSET $1", Opt | RegexOptions.Singleline);
            foreach (var f in new[] { "Y", "m", "d" })
                s = Call(s, f == "Y" ? "YEAR" : f == "m" ? "MONTH" : "DAY", a => "CAST(strftime(" + Lit(lits, "'%" + f + "'") + "," + a + ") AS INT)");
            foreach (Match m in Identity.Matches(s))
                s = Regex.Replace(s, @",\s*(?:CONSTRAINT\s+\[?\w+\]?\s+)?PRIMARY\s+KEY\s*(?:(?:NON)?CLUSTERED\s*)?\(\s*\[?" + Regex.Escape(m.Groups[1].Value) + @"\]?\s*(?:ASC|DESC)?\s*\)", "", Opt);
            s = Identity.Replace(s, "$1 INTEGER PRIMARY KEY AUTOINCREMENT");
            s = Regex.Replace(s, @"\b(?:NON)?CLUSTERED\b", "", Opt);
            s = Limit(Split(s));
            return Placeholder.Replace(s, m => lits[int.Parse(m.Groups[1].Value)]);
        }

        // Splits a list at its outer commas (the arguments of EXEC).
        public static List<string> SplitList(string list)
        {
            var items = new List<string>();
            int depth = 0, from = 0;
            bool quoted = false;
            for (int i = 0; i <= list.Length; i++)
            {
                char c = i < list.Length ? list[i] : ',';
                if (c == '\'') quoted = !quoted;
                else if (!quoted && c == '(') depth++;
                else if (!quoted && c == ')') depth--;
                else if (!quoted && depth == 0 && c == ',')
                {
                    if (list.Substring(from, i - from).Trim().Length > 0) items.Add(list.Substring(from, i - from));
                    from = i + 1;
                }
            }
            return items;
        }

        static string Lit(List<string> lits, string literal)
        {
            var d = IsoDate.Match(literal);
            if (d.Success)
                literal = "'" + DateTime.Parse(d.Groups[1].Value + " " + d.Groups[2].Value, CultureInfo.InvariantCulture).ToString(DateFormat, CultureInfo.InvariantCulture) + "'";
            lits.Add(literal);
            return "\u0001" + (lits.Count - 1) + "\u0001";
        }

        static int LastAt(string s, int before, string pattern) =>
            Regex.Matches(s.Substring(0, before), pattern, Opt).Cast<Match>().Select(m => m.Index).DefaultIfEmpty(-1).Last();

        static int Close(string s, int open)
        {
            int depth = 0, i = open;
            for (; i < s.Length; i++)
                if (s[i] == '(') depth++;
                else if (s[i] == ')' && --depth == 0) break;
            return i;
        }

        // Rewrites every call NAME(args) by its argument text.
        static string Call(string s, string name, Func<string, string> rewrite)
        {
            for (Match m; (m = Regex.Match(s, @"\b" + name + @"\s*\(", Opt)).Success;)
            {
                int open = m.Index + m.Length - 1, close = Close(s, open);
                s = s.Substring(0, m.Index) + rewrite(s.Substring(open + 1, close - open - 1)) + s.Substring(Math.Min(close + 1, s.Length));
            }
            return s;
        }

        // T-SQL needs no ';' between statements, SQLite does: one goes before each keyword that
        // starts a new statement at the outer level.
        static string Split(string s)
        {
            var cuts = new List<int>();
            int depth = 0;
            string first = null, prev = null;
            bool select = false;
            foreach (Match t in Token.Matches(s))
            {
                string w = t.Value.ToUpperInvariant();
                if (w == "(") depth++;
                else if (w == ")") depth--;
                else if (depth == 0 && w == ";") { first = null; continue; }
                else if (depth == 0)
                {
                    bool cut = first != null && (w == "SELECT"
                        ? !SetOps.Contains(prev) && (select || !(first == "WITH" || first == "INSERT" || first == "CREATE"))
                        : Starts.Contains(w) && prev != "ON" && prev != "FOR");
                    if (cut) { cuts.Add(t.Index); first = null; }
                    if (first == null) { first = w; select = false; }
                    else if (w == "SELECT" || w == "VALUES") select = true;
                }
                prev = w;
            }
            for (int i = cuts.Count - 1; i >= 0; i--) s = s.Insert(cuts[i], ";");
            return s;
        }

        // SELECT TOP n ... becomes SELECT ... LIMIT n at the end of that SELECT; a TOP in the first
        // part of a UNION is kept to that part by a sub-query.
        static string Limit(string s)
        {
            for (Match m; (m = Top.Match(s)).Success;)
            {
                int start = m.Index + m.Length, end, depth = 0;
                string n = m.Groups[2].Value;
                if (n == "(")
                {
                    start = Close(s, start - 1) + 1;
                    n = s.Substring(m.Groups[2].Index, start - m.Groups[2].Index);
                }
                end = start;
                bool compound = false;
                for (; end < s.Length; end++)
                {
                    char c = s[end];
                    if (c == '(') depth++;
                    else if (c == ')' && depth-- == 0) break;
                    else if (c == ';' && depth == 0) break;
                    else if (depth == 0 && (end == 0 || !char.IsLetterOrDigit(s[end - 1])) && (compound = Compound.IsMatch(s, end))) break;
                }
                string select = "SELECT" + m.Groups[1].Value + s.Substring(start, end - start).TrimEnd() + " LIMIT " + n;
                s = s.Substring(0, m.Index) + (compound ? "SELECT * FROM (" + select + ")" : select) + " " + s.Substring(end);
            }
            return s;
        }
    }
}
