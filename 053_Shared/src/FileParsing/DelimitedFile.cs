using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Shared.FileParsing
{
    /// <summary>
    /// The records of a delimited text file (e.g. the sync's pipe-delimited parts), read one at a
    /// time. A field may be wrapped in quotes, inside which delimiters and line breaks are kept and a
    /// doubled quote stands for one. Blank lines are skipped, as is the header record when the
    /// options say there is one. A record that can't be read (a quote left open, text after a
    /// closing quote) is not returned: its line number and the fault go to the error callback and
    /// reading goes on with the next record.
    /// </summary>
    public class DelimitedFile : IEnumerable<DelimitedFile.Line>
    {
        private readonly Func<TextReader> openReader;
        private readonly DelimitedFileOptions options;
        private readonly Action<string> onError;

        public DelimitedFile(Func<TextReader> openReader, DelimitedFileOptions options, Action<string> onError)
        {
            this.openReader = openReader;
            this.options = options;
            this.onError = onError;
        }

        /// <summary>One record: its fields, and the line of the file it starts on (counting from 1).</summary>
        public class Line
        {
            public Line(int lineNumber, IReadOnlyList<string> fields)
            {
                LineNumber = lineNumber;
                Fields = fields;
            }

            public int LineNumber { get; }

            public IReadOnlyList<string> Fields { get; }
        }

        public IEnumerator<Line> GetEnumerator()
        {
            using (var reader = openReader())
            {
                var records = new RecordReader(reader, options.Quote);
                var isFirst = true;
                while (records.TryReadRecord(out var text, out var lineNumber))
                {
                    var isHeader = isFirst && options.HasHeaderRow;
                    isFirst = false;
                    if (isHeader || text.Length == 0)
                        continue;

                    if (TryParseFields(text, out var fields, out var error))
                        yield return new Line(lineNumber, fields);
                    else
                        onError?.Invoke($"Line {lineNumber}: {error}");
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private bool TryParseFields(string text, out List<string> fields, out string error)
        {
            var delimiter = options.Delimiter;
            var quote = options.Quote;
            fields = new List<string>();
            error = null;
            var value = new StringBuilder();
            var i = 0;
            while (true)
            {
                if (i < text.Length && text[i] == quote)
                {
                    value.Clear();
                    i++;
                    while (true)
                    {
                        if (i >= text.Length)
                        {
                            error = "a quoted field is not closed.";
                            return false;
                        }

                        if (text[i] == quote)
                        {
                            if (i + 1 < text.Length && text[i + 1] == quote)
                            {
                                value.Append(quote);
                                i += 2;
                                continue;
                            }

                            i++;
                            break;
                        }

                        value.Append(text[i]);
                        i++;
                    }

                    fields.Add(value.ToString());
                    if (i == text.Length)
                        return true;
                    if (string.CompareOrdinal(text, i, delimiter, 0, delimiter.Length) != 0)
                    {
                        error = $"unexpected text after a closing quote at character {i + 1}.";
                        return false;
                    }

                    i += delimiter.Length;
                    continue;
                }

                var next = text.IndexOf(delimiter, i, StringComparison.Ordinal);
                if (next < 0)
                {
                    fields.Add(text.Substring(i));
                    return true;
                }

                fields.Add(text.Substring(i, next - i));
                i = next + delimiter.Length;
            }
        }

        /// <summary>
        /// Splits the text into records: a record ends at a line break outside quotes. The line break
        /// (\n or \r\n) is not part of the record; line breaks inside quotes are kept as they are.
        /// </summary>
        private sealed class RecordReader
        {
            private readonly TextReader reader;
            private readonly char quote;
            private int linesRead;

            public RecordReader(TextReader reader, char quote)
            {
                this.reader = reader;
                this.quote = quote;
            }

            public bool TryReadRecord(out string text, out int lineNumber)
            {
                var record = new StringBuilder();
                var inQuotes = false;
                lineNumber = linesRead + 1;
                int c;
                while ((c = reader.Read()) >= 0)
                {
                    var ch = (char)c;
                    if (ch == quote)
                        inQuotes = !inQuotes;

                    if (ch == '\n')
                    {
                        linesRead++;
                        if (!inQuotes)
                        {
                            if (record.Length > 0 && record[record.Length - 1] == '\r')
                                record.Length--;
                            text = record.ToString();
                            return true;
                        }
                    }

                    record.Append(ch);
                }

                text = record.ToString();
                if (text.Length == 0)
                    return false;
                linesRead++;
                return true;
            }
        }
    }
}
