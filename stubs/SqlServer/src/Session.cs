// Plain SQL Server stand-in: one client connection. Reads TDS messages (pre-login, login, SQL batch, RPC, transaction
// manager request, attention) and writes the reply to each; what a statement is answered with is in Answers.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServer
{
    internal sealed class Session
    {
        private const int Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF, DoneMore = 0x01, DoneAttention = 0x20;

        // SQL_Latin1_General_CP1_CI_AS: LCID 0x409 with its compare flags, sort id 52 (code page 1252).
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private static long transactions;

        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly int id;
        private int packetSize = 4096;
        private long transaction;

        public Session(TcpClient client, int id)
        {
            this.client = client;
            stream = client.GetStream();
            this.id = id;
        }

        public string Database { get; private set; } = "master";

        public string LastInsertTable { get; set; } = "";

        public void Run()
        {
            try
            {
                using (client)
                {
                    while (true)
                    {
                        var payload = Read(out var type);
                        if (payload == null)
                        {
                            break;
                        }
                        var reply = new TokenWriter();
                        switch (type)
                        {
                            case 0x12: PreLogin(reply); break;
                            case 0x10: Login(payload, reply); break;
                            case 0x01: Batch(payload, reply); break;
                            case 0x03: Rpc(payload, reply); break;
                            case 0x0E: TransactionRequest(payload, reply); break;
                            case 0x06:
                                Program.Log(id, "attention");
                                reply.Done(Done, DoneAttention, 0, 0);
                                break;
                            default:
                                Program.Log(id, $"message type {type} ({payload.Length} bytes) not read");
                                reply.Done(Done, 0, 0, 0);
                                break;
                        }
                        Write(reply.ToArray());
                        if (type == 0x10)
                        {
                            packetSize = RequestedPacketSize(payload);
                        }
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
            {
            }
            catch (Exception e)
            {
                Program.Log(id, "connection ended: " + e);
            }
        }

        // A message: packets (8-byte header, big-endian length) until the one whose status has end-of-message set.
        private byte[] Read(out byte type)
        {
            type = 0;
            var message = new MemoryStream();
            var header = new byte[8];
            do
            {
                if (!Fill(header))
                {
                    return null;
                }
                type = header[0];
                var body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!Fill(body))
                {
                    return null;
                }
                message.Write(body, 0, body.Length);
            }
            while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private bool Fill(byte[] buffer)
        {
            for (var read = 0; read < buffer.Length;)
            {
                var count = stream.Read(buffer, read, buffer.Length - read);
                if (count == 0)
                {
                    return false;
                }
                read += count;
            }
            return true;
        }

        // Writes a reply (type 4) in packets no longer than the packet size agreed at login.
        private void Write(byte[] reply)
        {
            var offset = 0;
            var packet = 1;
            do
            {
                var length = Math.Min(packetSize - 8, reply.Length - offset);
                var total = length + 8;
                var last = offset + length >= reply.Length;
                var header = new byte[] { 4, (byte)(last ? 1 : 0), (byte)(total >> 8), (byte)total, 0, (byte)(50 + id % 200), (byte)packet++, 0 };
                stream.Write(header, 0, 8);
                stream.Write(reply, offset, length);
                offset += length;
            }
            while (offset < reply.Length);
            stream.Flush();
        }

        // Options: version 15.0.2000, encryption not supported, no instance, MARS off.
        private static void PreLogin(TokenWriter reply)
        {
            var options = new (byte Option, byte[] Data)[]
            {
                (0, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (4, new byte[] { 0 }),
            };
            var offset = options.Length * 5 + 1;
            foreach (var (option, data) in options)
            {
                reply.Bytes(new[] { option, (byte)(offset >> 8), (byte)offset, (byte)(data.Length >> 8), (byte)data.Length });
                offset += data.Length;
            }
            reply.Byte(0xFF);
            foreach (var (_, data) in options)
            {
                reply.Bytes(data);
            }
        }

        private static string LoginField(byte[] login, int at)
        {
            var offset = BitConverter.ToUInt16(login, at);
            var length = BitConverter.ToUInt16(login, at + 2);
            return Encoding.Unicode.GetString(login, offset, length * 2);
        }

        private static int RequestedPacketSize(byte[] login)
        {
            var size = BitConverter.ToInt32(login, 8);
            return size >= 512 && size <= 32767 ? size : 4096;
        }

        // LOGIN7: any login is accepted. Answers the database it names, the collation, LOGINACK (TDS 7.4), the packet size.
        private void Login(byte[] login, TokenWriter reply)
        {
            var database = LoginField(login, 68);
            if (database.Length > 0)
            {
                // Any database name is taken as given, whereas SQL Server refuses the login when
                // the named database does not exist or the login cannot open it.
                Database = database;
            }
            Program.Log(id, $"login {LoginField(login, 40)} to {Database} ({LoginField(login, 48)})");
            reply.EnvChange(1, w =>
            {
                w.BVarchar(Database);
                w.BVarchar("master");
            });
            reply.EnvChange(7, w =>
            {
                w.BVarbyte(Collation);
                w.Byte(0);
            });
            var ack = new TokenWriter();
            ack.Byte(1);
            ack.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            ack.BVarchar("Microsoft SQL Server");
            ack.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
            reply.Byte(0xAD);
            reply.UShort(ack.Length);
            reply.Bytes(ack.ToArray());
            reply.EnvChange(4, w =>
            {
                w.BVarchar(RequestedPacketSize(login).ToString());
                w.BVarchar("4096");
            });
            reply.Done(Done, 0, 0, 0);
        }

        private void Batch(byte[] payload, TokenWriter reply)
        {
            var reader = PayloadReader.AfterHeaders(payload);
            var sql = reader.Unicode((payload.Length - reader.Position) / 2);
            Program.Log(id, "batch: " + sql.Trim());
            Answers.Write(sql, this, reply, Done, false);
        }

        // RPC: sp_executesql answers its statement as a batch; every call returns status 0 and null output parameters.
        private void Rpc(byte[] payload, TokenWriter reply)
        {
            var reader = PayloadReader.AfterHeaders(payload);
            while (reader.More)
            {
                var nameLength = reader.UShort();
                var name = nameLength == 0xFFFF ? ProcedureName(reader.UShort()) : reader.Unicode(nameLength);
                reader.UShort();
                var parameters = new List<(string Name, bool Output, TypeInfo Type, byte[] TypeBytes, object Raw)>();
                string unread = null;
                try
                {
                    while (reader.More && reader.Peek() != 0xFF && reader.Peek() != 0xFE)
                    {
                        var parameterName = reader.BVarchar();
                        var output = (reader.Byte() & 0x01) != 0;
                        var start = reader.Position;
                        var type = reader.TypeInfo();
                        parameters.Add((parameterName, output, type, reader.Slice(start), reader.Raw(type)));
                    }
                }
                catch (Exception e) when (e is NotSupportedException || e is ArgumentException || e is IndexOutOfRangeException)
                {
                    // Once a parameter can't be read, the rest of this call and any later calls in
                    // the same request are skipped, and the reply ends with this call's DONEPROC
                    // without the more bit, whereas SQL Server runs every call in the request.
                    unread = " (parameters after this not read: " + e.Message + ")";
                }
                var executeSql = name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) && parameters.Count > 0;
                var statement = executeSql ? PayloadReader.String(parameters[0].Type, parameters[0].Raw) ?? "" : null;
                var values = parameters.Skip(executeSql ? 2 : 0)
                    .Select(p => $"{p.Name} = {Shortened(PayloadReader.Text(p.Type, p.Raw))}{(p.Output ? " output" : "")}");
                Program.Log(id, $"rpc {name}{(executeSql ? ": " + statement.Trim() : "")}" +
                    (parameters.Count > (executeSql ? 2 : 0) ? " | " + string.Join(", ", values) : "") + unread);
                if (executeSql)
                {
                    Answers.Write(statement, this, reply, DoneInProc, true);
                }
                reply.Byte(0x79);
                reply.Int(0);
                for (var i = 0; i < parameters.Count; i++)
                {
                    if (parameters[i].Output)
                    {
                        reply.Byte(0xAC);
                        reply.UShort(i);
                        reply.BVarchar(parameters[i].Name);
                        reply.Byte(1);
                        reply.Int(0);
                        reply.UShort(1);
                        reply.Bytes(parameters[i].TypeBytes);
                        reply.Bytes(PayloadReader.NullValue(parameters[i].Type));
                    }
                }
                if (reader.More && unread == null)
                {
                    reader.Byte();
                }
                var more = reader.More && unread == null;
                reply.Done(DoneProc, more ? DoneMore : 0, 0xE0, 0);
                if (!more)
                {
                    break;
                }
            }
        }

        private static string Shortened(string value) =>
            value.Length <= 1000 ? value : value.Substring(0, 1000) + $"... ({value.Length} characters)";

        private static string ProcedureName(int procedure)
        {
            var names = new[]
            {
                "", "sp_cursor", "sp_cursoropen", "sp_cursorprepare", "sp_cursorexecute", "sp_cursorprepexec", "sp_cursorunprepare",
                "sp_cursorfetch", "sp_cursoroption", "sp_cursorclose", "sp_executesql", "sp_prepare", "sp_execute", "sp_prepexec",
                "sp_prepexecrpc", "sp_unprepare",
            };
            return procedure < names.Length ? names[procedure] : "procedure " + procedure;
        }

        // Transaction manager requests: begin, commit and rollback are acknowledged with the ENVCHANGE that carries the
        // transaction's descriptor (a new number); a save point or a rollback to one needs none. Names are counted in bytes.
        private void TransactionRequest(byte[] payload, TokenWriter reply)
        {
            var reader = PayloadReader.AfterHeaders(payload);
            var request = reader.UShort();
            switch (request)
            {
                case 5:
                    // The isolation level byte is read past and ignored, whereas SQL Server
                    // switches the session to the isolation level the request names.
                    reader.Byte();
                    Program.Log(id, "begin transaction " + reader.Unicode(reader.Byte() / 2));
                    Begin(reply);
                    break;
                case 7:
                case 8:
                    var name = reader.Unicode(reader.Byte() / 2);
                    var beginAgain = reader.More && (reader.Byte() & 0x01) != 0;
                    Program.Log(id, (request == 7 ? "commit transaction " : "rollback transaction ") + name + (beginAgain ? " and begin" : ""));
                    // A rollback to a named save point leaves the transaction and its descriptor
                    // as they are and undoes nothing, whereas SQL Server rolls back the work done
                    // since that save point.
                    if (request == 7 || name.Length == 0)
                    {
                        var ended = transaction;
                        transaction = 0;
                        reply.EnvChange(request == 7 ? 9 : 10, w =>
                        {
                            w.Byte(0);
                            w.BVarbyte(BitConverter.GetBytes(ended));
                        });
                    }
                    if (beginAgain)
                    {
                        Begin(reply);
                    }
                    break;
                case 9:
                    // The save point is only logged and not remembered, whereas SQL Server records
                    // it so that a later rollback to its name can return to it.
                    Program.Log(id, "save transaction " + reader.Unicode(reader.Byte() / 2));
                    break;
                default:
                    Program.Log(id, $"transaction request {request} not supported");
                    break;
            }
            reply.Done(Done, 0, 0, 0);
        }

        private void Begin(TokenWriter reply)
        {
            transaction = Interlocked.Increment(ref transactions);
            reply.EnvChange(8, w =>
            {
                w.BVarbyte(BitConverter.GetBytes(transaction));
                w.Byte(0);
            });
        }
    }
}
