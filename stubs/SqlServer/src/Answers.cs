// Plain SQL Server stand-in: what a batch (or sp_executesql's statement) is answered with. No rows and a row count of 0,
// except: INSERT, UPDATE and DELETE report one row affected; a select of a new identity (scope_identity(), @@identity)
// gets one row with one int column, named as the SQL selects it, holding the next number of the table inserted into;
// a select of only the current date/time (SYSUTCDATETIME(), GETUTCDATE(), GETDATE()) answers the clock. No other SQL
// is read, and nothing is stored.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServer
{
    internal static class Answers
    {
        private const int Count = 0x10, More = 0x01, Select = 0xC1;
        private const string Name = @"(?:\[[^\]]*\]|""[^""]*""|\w+)";
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;

        private static readonly Regex Dml = new Regex(@"(?<![\[.@]|\bon\s+)\b(insert|delete|update)\b(?!\])", Options);
        private static readonly Regex Identity = new Regex(@"scope_identity\s*\(\s*\)|@@identity\b", Options);
        private static readonly Regex SelectWord = new Regex(@"\bselect\b", Options | RegexOptions.RightToLeft);
        private static readonly Regex ListEnd = new Regex(@"\b(?:from|where)\b|;", Options);
        private static readonly Regex InsertInto = new Regex($@"\binsert\s+(?:into\s+)?(?:{Name}\s*\.\s*)*(?<table>{Name})", Options | RegexOptions.RightToLeft);
        private static readonly Regex Clock = new Regex($@"^\s*select\s+(?<function>sysutcdatetime|getutcdate|getdate)\s*\(\s*\)(?:\s+(?:as\s+)?(?<name>{Name}))?\s*;?\s*$", Options);
        private static readonly Regex Alias = new Regex($@"\s+as\s+(?<name>{Name}|'[^']*')\s*$|^(?<name>{Name})\s*=(?!=)|^(?:{Name}\s*\.\s*)*(?<name>\[[^\]]*\]|[a-z_]\w*)\s*$", Options);
        private static readonly ConcurrentDictionary<string, int> Identities = new ConcurrentDictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        // Writes the results, each ending with a DONE (or, inside a procedure, DONEINPROC) token; the last DONE of a batch
        // has no "more" bit.
        public static void Write(string sql, Session session, TokenWriter reply, int done, bool inProcedure)
        {
            var code = Masked(sql);
            var results = new List<(int Command, int Rows, Action<TokenWriter> Set)>();
            var dml = Dml.Match(code);
            if (dml.Success)
            {
                var word = dml.Groups[1].Value.ToLowerInvariant();
                results.Add((word == "insert" ? 0xC3 : word == "delete" ? 0xC4 : 0xC5, 1, null));
            }
            var inserted = InsertInto.Match(code);
            if (inserted.Success)
            {
                session.LastInsertTable = Unquoted(inserted.Groups["table"].Value);
            }
            var identity = Identity.Match(code);
            var select = identity.Success ? SelectWord.Match(code, identity.Index) : Match.Empty;
            var clock = Clock.Match(code);
            if (select.Success)
            {
                var listStart = select.Index + select.Length;
                var end = ListEnd.Match(code, listStart);
                var list = sql.Substring(listStart, (end.Success ? end.Index : code.Length) - listStart).Trim();
                if (!list.StartsWith("@"))
                {
                    var table = InsertInto.Match(code, select.Index);
                    var key = session.Database + "." + (table.Success ? Unquoted(table.Groups["table"].Value) : session.LastInsertTable);
                    var value = Identities.AddOrUpdate(key, 1, (_, last) => last + 1);
                    var alias = Alias.Match(list);
                    results.Add((Select, 1, w => Row(w, alias.Success ? Unquoted(alias.Groups["name"].Value) : "", new byte[] { 0x26, 4 },
                        BitConverter.GetBytes(value))));
                }
            }
            else if (clock.Success)
            {
                var function = clock.Groups["function"].Value.ToLowerInvariant();
                var name = clock.Groups["name"].Success ? Unquoted(clock.Groups["name"].Value) : "";
                results.Add((Select, 1, w => Clocked(w, function, name)));
            }
            if (results.Count == 0)
            {
                results.Add((Select, 0, null));
            }
            for (var i = 0; i < results.Count; i++)
            {
                results[i].Set?.Invoke(reply);
                reply.Done(done, Count | (inProcedure || i < results.Count - 1 ? More : 0), results[i].Command, results[i].Rows);
            }
        }

        // GETDATE() and GETUTCDATE() are datetime (days since 1900 and 1/300 s), SYSUTCDATETIME() is datetime2(7).
        private static void Clocked(TokenWriter reply, string function, string name)
        {
            var now = function == "getdate" ? DateTime.Now : DateTime.UtcNow;
            if (function == "sysutcdatetime")
            {
                var value = new byte[8];
                Buffer.BlockCopy(BitConverter.GetBytes(now.TimeOfDay.Ticks), 0, value, 0, 5);
                Buffer.BlockCopy(BitConverter.GetBytes((int)(now.Ticks / TimeSpan.TicksPerDay)), 0, value, 5, 3);
                Row(reply, name, new byte[] { 0x2A, 7 }, value);
            }
            else
            {
                var value = new byte[8];
                Buffer.BlockCopy(BitConverter.GetBytes((now.Date - new DateTime(1900, 1, 1)).Days), 0, value, 0, 4);
                var ticks = (uint)Math.Min(Math.Round(now.TimeOfDay.TotalMilliseconds * 0.3), 25919999);
                Buffer.BlockCopy(BitConverter.GetBytes(ticks), 0, value, 4, 4);
                Row(reply, name, new byte[] { 0x6F, 8 }, value);
            }
        }

        // COLMETADATA with one nullable column (a nullable type's values carry their length), then one ROW.
        private static void Row(TokenWriter reply, string name, byte[] type, byte[] value)
        {
            reply.Byte(0x81);
            reply.UShort(1);
            reply.Int(0);
            reply.UShort(1);
            reply.Bytes(type);
            reply.BVarchar(name);
            reply.Byte(0xD1);
            reply.BVarbyte(value);
        }

        private static string Unquoted(string name) =>
            name.Length > 1 && "[\"'".IndexOf(name[0]) >= 0 ? name.Substring(1, name.Length - 2) : name;

        // The SQL with its comments and the insides of its string literals blanked, so that only code is matched.
        private static string Masked(string sql)
        {
            var code = new StringBuilder(sql);
            for (var i = 0; i < code.Length; i++)
            {
                if (code[i] == '-' && i + 1 < code.Length && code[i + 1] == '-')
                {
                    for (; i < code.Length && code[i] != '\n'; i++)
                    {
                        code[i] = ' ';
                    }
                }
                else if (code[i] == '/' && i + 1 < code.Length && code[i + 1] == '*')
                {
                    var end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    for (var last = end < 0 ? code.Length - 1 : end + 1; i <= last; i++)
                    {
                        code[i] = ' ';
                    }
                    i--;
                }
                else if (code[i] == '\'')
                {
                    for (i++; i < code.Length && !(code[i] == '\'' && (i + 1 >= code.Length || code[i + 1] != '\'')); i++)
                    {
                        if (code[i] == '\'')
                        {
                            code[i++] = ' ';
                        }
                        code[i] = ' ';
                    }
                }
                else if (code[i] == '[')
                {
                    for (; i < code.Length && code[i] != ']'; i++)
                    {
                    }
                }
            }
            return code.ToString();
        }
    }
}
