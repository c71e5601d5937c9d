// Plain SQL Server stand-in: the TDS pieces it reads and writes. TokenWriter builds a reply's tokens; PayloadReader
// reads a request's payload, RPC parameters with their TYPE_INFO and values, written out as text for the log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace SqlServer
{
    internal sealed class TokenWriter
    {
        private readonly MemoryStream buffer = new MemoryStream();

        public int Length => (int)buffer.Length;

        public byte[] ToArray() => buffer.ToArray();

        public void Byte(int value) => buffer.WriteByte((byte)value);

        public void Bytes(byte[] value) => buffer.Write(value, 0, value.Length);

        public void UShort(int value) => Bytes(BitConverter.GetBytes((ushort)value));

        public void Int(int value) => Bytes(BitConverter.GetBytes(value));

        public void Long(long value) => Bytes(BitConverter.GetBytes(value));

        public void BVarchar(string value)
        {
            Byte(value.Length);
            Bytes(Encoding.Unicode.GetBytes(value));
        }

        public void BVarbyte(byte[] value)
        {
            Byte(value.Length);
            Bytes(value);
        }

        // ENVCHANGE (0xE3): a change of the session's environment, its new and old value.
        public void EnvChange(int type, Action<TokenWriter> values)
        {
            var body = new TokenWriter();
            body.Byte(type);
            values(body);
            Byte(0xE3);
            UShort(body.Length);
            Bytes(body.ToArray());
        }

        // DONE (0xFD), DONEPROC (0xFE), DONEINPROC (0xFF): status, current command, row count.
        public void Done(int token, int status, int command, long rows)
        {
            Byte(token);
            UShort(status);
            UShort(command);
            Long(rows);
        }
    }

    internal sealed class TypeInfo
    {
        public byte Type;
        public int Length;
        public byte Scale;
        public bool Plp;
        public bool Ansi;
        public List<TypeInfo> Columns;
        public List<bool> Defaults;
    }

    internal sealed class PayloadReader
    {
        private static readonly Encoding Ansi = AnsiEncoding();
        private readonly byte[] data;

        public PayloadReader(byte[] data, int position)
        {
            this.data = data;
            Position = position;
        }

        public int Position { get; private set; }

        public bool More => Position < data.Length;

        public byte Peek() => data[Position];

        public byte Byte() => data[Position++];

        public ushort UShort()
        {
            var value = BitConverter.ToUInt16(data, Position);
            Position += 2;
            return value;
        }

        public uint UInt()
        {
            var value = BitConverter.ToUInt32(data, Position);
            Position += 4;
            return value;
        }

        public byte[] Bytes(int count)
        {
            var value = new byte[count];
            Buffer.BlockCopy(data, Position, value, 0, count);
            Position += count;
            return value;
        }

        public string Unicode(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));

        public string BVarchar() => Unicode(Byte());

        public byte[] Slice(int from) => data.Skip(from).Take(Position - from).ToArray();

        // Skips ALL_HEADERS, which begins every batch, RPC and transaction request since TDS 7.2.
        public static PayloadReader AfterHeaders(byte[] payload)
        {
            var total = payload.Length >= 4 ? (int)BitConverter.ToUInt32(payload, 0) : 0;
            return new PayloadReader(payload, total >= 4 && total <= payload.Length ? total : 0);
        }

        public TypeInfo TypeInfo()
        {
            var info = new TypeInfo { Type = Byte() };
            switch (info.Type)
            {
                case 0x30: case 0x32: info.Length = 1; break; // tinyint, bit
                case 0x34: info.Length = 2; break; // smallint
                case 0x38: case 0x3A: case 0x3B: case 0x7A: info.Length = 4; break;
                case 0x3C: case 0x3D: case 0x3E: case 0x7F: info.Length = 8; break;
                case 0x1F: info.Length = 0; break; // null
                case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: // guid, intn, bitn, fltn, moneyn, datetimn
                    info.Length = Byte();
                    break;
                case 0x6A: case 0x6C: // decimal, numeric
                    info.Length = Byte();
                    Byte();
                    info.Scale = Byte();
                    break;
                case 0x28: break; // date
                case 0x29: case 0x2A: case 0x2B: // time, datetime2, datetimeoffset
                    info.Scale = Byte();
                    break;
                case 0xA5: case 0xAD: // varbinary, binary
                    info.Length = UShort();
                    info.Plp = info.Length == 0xFFFF;
                    break;
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: // varchar, char, nvarchar, nchar
                    info.Length = UShort();
                    info.Plp = info.Length == 0xFFFF;
                    info.Ansi = info.Type == 0xA7 || info.Type == 0xAF;
                    // The collation is skipped, and ANSI text is later decoded with code page 1252
                    // (or Latin-1 when 1252 is unavailable) whatever code page the collation
                    // names, whereas SQL Server decodes character data by the collation it was
                    // sent with.
                    Bytes(5); // collation
                    break;
                case 0x22: case 0x23: case 0x63: case 0x62: // image, text, ntext, sql_variant
                    info.Length = (int)UInt();
                    info.Ansi = info.Type == 0x23;
                    if (info.Type == 0x23 || info.Type == 0x63)
                    {
                        Bytes(5);
                    }
                    break;
                case 0xF1: // xml
                    info.Plp = true;
                    if (Byte() == 1)
                    {
                        // The schema collection names are read and dropped, so a typed xml value
                        // is never checked against its collection here, as SQL Server would check
                        // it.
                        BVarchar();
                        BVarchar();
                        Unicode(UShort());
                    }
                    break;
                case 0xF0: // user-defined type
                    info.Plp = true;
                    BVarchar();
                    BVarchar();
                    BVarchar();
                    break;
                case 0xF3: // table-valued parameter: type name, column metadata, optional order tokens
                    BVarchar();
                    BVarchar();
                    BVarchar();
                    info.Columns = new List<TypeInfo>();
                    info.Defaults = new List<bool>();
                    var count = UShort();
                    for (var i = 0; count != 0xFFFF && i < count; i++)
                    {
                        UInt();
                        var flags = UShort();
                        info.Columns.Add(TypeInfo());
                        info.Defaults.Add((flags & 0x200) != 0);
                        BVarchar();
                    }
                    for (var token = Byte(); token != 0; token = Byte())
                    {
                        var entries = UShort();
                        Bytes(entries * (token == 0x10 ? 3 : 2));
                    }
                    break;
                default:
                    throw new NotSupportedException($"type 0x{info.Type:X2}");
            }
            return info;
        }

        // Reads one value of the type and returns it as the log shows it: NULL, a number, a quoted string, 0x... bytes.
        public string Value(TypeInfo info) => Text(info, Raw(info));

        public object Raw(TypeInfo info)
        {
            if (info.Columns != null)
            {
                var rows = 0;
                for (; Byte() == 1; rows++)
                {
                    for (var i = 0; i < info.Columns.Count; i++)
                    {
                        if (!info.Defaults[i])
                        {
                            Raw(info.Columns[i]);
                        }
                    }
                }
                // Row values are read only to move past them, and the table shows up as a row
                // count; SQL Server itself loads the rows into the parameter's table.
                return $"(table of {rows} rows)";
            }
            if (info.Plp)
            {
                var total = BitConverter.ToUInt64(data, Position);
                Position += 8;
                if (total == ulong.MaxValue)
                {
                    return null;
                }
                var value = new MemoryStream();
                for (var chunk = (int)UInt(); chunk != 0; chunk = (int)UInt())
                {
                    value.Write(Bytes(chunk), 0, chunk);
                }
                return value.ToArray();
            }
            int length;
            switch (info.Type)
            {
                case 0x30: case 0x32: case 0x34: case 0x38: case 0x3A: case 0x3B: case 0x7A: case 0x3C: case 0x3D:
                case 0x3E: case 0x7F: case 0x1F:
                    length = info.Length;
                    break;
                case 0xA5: case 0xAD: case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                    length = UShort();
                    if (length == 0xFFFF)
                    {
                        return null;
                    }
                    break;
                case 0x22: case 0x23: case 0x63: case 0x62:
                    length = (int)UInt();
                    if (length == -1 || (info.Type == 0x62 && length == 0))
                    {
                        return null;
                    }
                    break;
                default:
                    length = Byte();
                    if (length == 0)
                    {
                        return null;
                    }
                    break;
            }
            return Bytes(length);
        }

        public static string Text(TypeInfo info, object raw)
        {
            if (raw == null)
            {
                return "NULL";
            }
            if (raw is string text)
            {
                return text;
            }
            var value = (byte[])raw;
            switch (info.Type)
            {
                case 0x30: case 0x32: case 0x34: case 0x38: case 0x7F: case 0x26: case 0x68:
                    return Integer(value).ToString(CultureInfo.InvariantCulture);
                case 0x3B: case 0x3E: case 0x6D:
                    return value.Length == 4
                        ? BitConverter.ToSingle(value, 0).ToString("R", CultureInfo.InvariantCulture)
                        : BitConverter.ToDouble(value, 0).ToString("R", CultureInfo.InvariantCulture);
                case 0x3C: case 0x7A: case 0x6E:
                    var money = value.Length == 4 ? BitConverter.ToInt32(value, 0)
                        : ((long)BitConverter.ToInt32(value, 0) << 32) | BitConverter.ToUInt32(value, 4);
                    return (money / 10000m).ToString(CultureInfo.InvariantCulture);
                case 0x6A: case 0x6C:
                    return Decimal(value, info.Scale);
                case 0x24:
                    return "'" + new Guid(value) + "'";
                case 0x3A: case 0x3D: case 0x6F:
                    var moment = value.Length == 4
                        ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(value, 0)).AddMinutes(BitConverter.ToUInt16(value, 2))
                        : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(value, 0)).AddMilliseconds(BitConverter.ToUInt32(value, 4) * 10 / 3.0);
                    return Quoted(moment.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
                case 0x28: case 0x29: case 0x2A: case 0x2B:
                    return Quoted(DateAndTime(info, value));
                case 0xA7: case 0xAF: case 0x23:
                    return Quoted(Ansi.GetString(value));
                case 0xE7: case 0xEF: case 0x63: case 0xF1:
                    return Quoted(Encoding.Unicode.GetString(value));
                case 0x62:
                    // A sql_variant value is logged without its contents; SQL Server reads the
                    // base type and properties that begin the value and uses the data behind them.
                    return "(sql_variant)";
                default:
                    return "0x" + string.Concat(value.Take(64).Select(b => b.ToString("X2"))) + (value.Length > 64 ? "..." : "");
            }
        }

        // A character value as a string (a statement, a declaration).
        public static string String(TypeInfo info, object raw) => raw is byte[] value
            ? (info.Ansi ? Ansi : Encoding.Unicode).GetString(value)
            : raw as string;

        private static string Quoted(string text) => "'" + text.Replace("'", "''") + "'";

        private static long Integer(byte[] value)
        {
            switch (value.Length)
            {
                case 1: return value[0];
                case 2: return BitConverter.ToInt16(value, 0);
                case 4: return BitConverter.ToInt32(value, 0);
                default: return BitConverter.ToInt64(value, 0);
            }
        }

        private static string Decimal(byte[] value, byte scale)
        {
            var magnitude = new int[3];
            for (var i = 1; i < value.Length; i++)
            {
                if (i > 12 && value[i] != 0)
                {
                    return "0x" + string.Concat(value.Select(b => b.ToString("X2")));
                }
                if (i <= 12)
                {
                    magnitude[(i - 1) / 4] |= value[i] << (8 * ((i - 1) % 4));
                }
            }
            return new decimal(magnitude[0], magnitude[1], magnitude[2], value[0] == 0, scale).ToString(CultureInfo.InvariantCulture);
        }

        // date: 3 bytes of days since 0001-01-01; time: units of 10^-scale seconds; datetimeoffset adds minutes of offset.
        private static string DateAndTime(TypeInfo info, byte[] value)
        {
            var timeLength = info.Type == 0x28 ? 0 : info.Scale <= 2 ? 3 : info.Scale <= 4 ? 4 : 5;
            long units = 0;
            for (var i = timeLength - 1; i >= 0; i--)
            {
                units = (units << 8) | value[i];
            }
            var time = TimeSpan.FromTicks(units * (long)Math.Pow(10, 7 - info.Scale));
            if (info.Type == 0x29)
            {
                return time.ToString();
            }
            var days = value[timeLength] | (value[timeLength + 1] << 8) | (value[timeLength + 2] << 16);
            var moment = new DateTime(1, 1, 1).AddDays(days).Add(time);
            var text = moment.ToString(info.Type == 0x28 ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture);
            if (info.Type == 0x2B)
            {
                var offset = BitConverter.ToInt16(value, timeLength + 3);
                text = moment.AddMinutes(offset).ToString("yyyy-MM-dd HH:mm:ss.fffffff", CultureInfo.InvariantCulture)
                    + (offset < 0 ? " -" : " +") + TimeSpan.FromMinutes(Math.Abs(offset)).ToString(@"hh\:mm");
            }
            return text;
        }

        private static Encoding AnsiEncoding()
        {
            try
            {
                return Encoding.GetEncoding(1252);
            }
            catch (Exception)
            {
                return Encoding.GetEncoding(28591);
            }
        }

        // The value a RETURNVALUE token carries for an output parameter answered with null.
        public static byte[] NullValue(TypeInfo info)
        {
            if (info.Plp)
            {
                return Enumerable.Repeat((byte)0xFF, 8).ToArray();
            }
            switch (info.Type)
            {
                case 0xA5: case 0xAD: case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                    return new byte[] { 0xFF, 0xFF };
                case 0x22: case 0x23: case 0x63: case 0x62:
                    return new byte[4];
                default:
                    return new byte[1];
            }
        }
    }
}
