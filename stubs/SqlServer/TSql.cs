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
        static readonly Regex TextColumn = new Regex(@"(\[?\w+\]?\s+\[?(?:n?varchar|n?char|n?text)\]?(?:\s*\(\s*\d+\s*\))?)", Opt);
        static readonly Regex NewId = new Regex(@"\bnewid\s*\(\s*\)", Opt);
        static readonly Regex OrderBy = new Regex(@"\bORDER\s+BY\b", Opt);
        static readonly Regex Clause = new Regex(@"\b(?:SELECT|VALUES|SET|DEFAULT|WHERE|FROM|ON)\b|;", Opt);
        static readonly Regex OffsetFetch = new Regex(@"\bOFFSET\s+(.+?)\s+ROWS?\s+FETCH\s+(?:NEXT|FIRST)\s+(.+?)\s+ROWS?\s+ONLY\b", Opt | RegexOptions.Singleline);
        static readonly Regex DatePart = new Regex(@"\b(YEAR|MONTH|DAY)\s*\(", Opt);
        static readonly Regex Clustered = new Regex(@"\b(?:NON)?CLUSTERED\b|\bCOLLATE\s+\w+", Opt);
        static readonly Regex Table = new Regex(@"\b(?:CREATE|ALTER)\s+TABLE\b[^;]*", Opt);
        static readonly KeyValuePair<Regex, string>[] Plain = new[]
        {
            new KeyValuePair<Regex, string>(new Regex(@"\bWITH\s*\(\s*NOLOCK\s*\)|\bSET\s+NOCOUNT\s+(?:ON|OFF)\b|\(\s*max\s*\)|\s*\b(?:TEXTIMAGE_)?ON\s+\[PRIMARY\]", Opt), ""),
            new KeyValuePair<Regex, string>(new Regex(@"(?<![\w.\]])\[?dbo\]?\.(?=[\[\w""])", Opt), ""),
            new KeyValuePair<Regex, string>(new Regex(@"\bISNULL\s*\(", Opt), "IFNULL("),
            new KeyValuePair<Regex, string>(new Regex(@"\bLEN\s*\(", Opt), "LENGTH("),
            new KeyValuePair<Regex, string>(new Regex(@"\bSCOPE_IDENTITY\s*\(\s*\)|@@IDENTITY\b", Opt), "last_insert_rowid()"),
            new KeyValuePair<Regex, string>(new Regex(@"@@ROWCOUNT\b", Opt), "changes()"),
            // + beside a string literal joins text.
            new KeyValuePair<Regex, string>(new Regex("(?<=\u0001\\d+\u0001)\\s*\\+"), " ||"),
            new KeyValuePair<Regex, string>(new Regex("\\+\\s*(?=\u0001\\d+\u0001)"), "|| "),
        };
        static readonly Regex Token = new Regex(@"\w+|[();]");
        static readonly string[] Starts = { "INSERT", "UPDATE", "DELETE", "CREATE", "DROP", "ALTER" };
        static readonly string[] SetOps = { "UNION", "ALL", "EXCEPT", "INTERSECT" };

        public static string Rewrite(string sql)
        {
            var lits = new List<string>();
            string s = Literal.Replace(sql, m => m.Value[0] == '-' || m.Value[0] == '/' ? " " : Lit(lits, m.Value.TrimStart('N', 'n')));
            Func<string, string> now = mod => "(strftime(" + Lit(lits, "'%Y-%m-%d %H:%M:%f'") + "," + Lit(lits, "'now'") + mod + "))";
            string guid = "(" + string.Join("||" + Lit(lits, "'-'") + "||", new[] { 4, 2, 2, 2, 6 }.Select(n => "hex(randomblob(" + n + "))")) + ")";
            foreach (var r in Plain) s = r.Key.Replace(s, r.Value);
            s = Regex.Replace(s, @"\bGETDATE\s*\(\s*\)", m => now("," + Lit(lits, "'localtime'")), Opt);
            s = Regex.Replace(s, @"\bGETUTCDATE\s*\(\s*\)", m => now(""), Opt);
            s = NewId.Replace(s, m => LastAt(s, m.Index, OrderBy) > LastAt(s, m.Index, Clause) ? "random()" : guid);
            s = OffsetFetch.Replace(s, "LIMIT $2 OFFSET $1");
            for (Match m; (m = DatePart.Match(s)).Success;)
            {
                int open = m.Index + m.Length - 1, close = Close(s, open);
                string f = Lit(lits, m.Groups[1].Value.ToUpperInvariant() == "YEAR" ? "'%Y'" : m.Groups[1].Value.ToUpperInvariant() == "MONTH" ? "'%m'" : "'%d'");
                s = s.Substring(0, m.Index) + "CAST(strftime(" + f + "," + s.Substring(open + 1, close - open - 1) + ") AS INT)" + s.Substring(Math.Min(close + 1, s.Length));
            }
            var identities = s.IndexOf("IDENTITY", StringComparison.OrdinalIgnoreCase) < 0 ? new Match[0] : Identity.Matches(s).Cast<Match>().ToArray();
            foreach (Match m in identities)
                s = Regex.Replace(s, @",\s*(?:CONSTRAINT\s+\[?\w+\]?\s+)?PRIMARY\s+KEY\s*(?:(?:NON)?CLUSTERED\s*)?\(\s*\[?" + Regex.Escape(m.Groups[1].Value) + @"\]?\s*(?:ASC|DESC)?\s*\)", "", Opt);
            if (identities.Length > 0) s = Identity.Replace(s, "$1 INTEGER PRIMARY KEY AUTOINCREMENT");
            s = Limit(Split(Clustered.Replace(s, "")));
            // Text compares without regard to case, as under SQL Server's default collation.
            s = Table.Replace(s, m => TextColumn.Replace(m.Value, "$1 COLLATE NOCASE"));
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

        static int LastAt(string s, int before, Regex pattern) =>
            pattern.Matches(s.Substring(0, before)).Cast<Match>().Select(m => m.Index).DefaultIfEmpty(-1).Last();

        static int Close(string s, int open)
        {
            int depth = 0, i = open;
            for (; i < s.Length; i++)
                if (s[i] == '(') depth++;
                else if (s[i] == ')' && --depth == 0) break;
            return i;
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
