/*
 * Runs a minimal SMTP dialogue with one client over loopback. The constructor starts listening and
 * launches Serve in the background. Received waits for that session and returns every command line
 * read, plus the message parsed from the DATA section. Each command is answered with a fixed
 * reply, so any client that speaks plain SMTP without TLS or authentication can finish. Dispose
 * only stops the listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using MimeKit;

namespace Dorlavex.Tests.Email
{
    /// <summary>
    /// A one-session SMTP listener on 127.0.0.1 that accepts one message and hands it back parsed.
    /// </summary>
    internal sealed class LocalSmtpServer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the operating system choose a free port; Port reads the chosen one once
        /// Start has run.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Task<(List<string> Commands, MimeMessage Message)> _session;

        public LocalSmtpServer()
        {
            _listener.Start();
            // The session starts in the constructor, so a client may connect at any point
            // afterwards. Only the first connection is accepted.
            _session = Task.Run(Serve);
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public (List<string> Commands, MimeMessage Message) Received()
        {
            // Task.Wait rethrows a fault from Serve as an AggregateException; on a timeout the
            // TimeoutException is thrown instead.
            if (!_session.Wait(TimeSpan.FromSeconds(30)))
                throw new TimeoutException("no message reached the SMTP listener");
            return _session.Result;
        }

        private async Task<(List<string>, MimeMessage)> Serve()
        {
            using (var client = await _listener.AcceptTcpClientAsync())
            using (var stream = client.GetStream())
            {
                // UTF8Encoding(false) writes no byte-order mark, so the greeting is the first
                // thing on the wire.
                var reader = new StreamReader(stream, new UTF8Encoding(false));
                // CRLF line endings follow SMTP. AutoFlush pushes each reply out before the next
                // client line is awaited, without which client and server would both wait.
                var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
                var commands = new List<string>();
                MimeMessage message = null;
                await writer.WriteLineAsync("220 localhost test SMTP");
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    commands.Add(line);
                    // The verb is the text before the first space, upper-cased, so "ehlo host"
                    // matches EHLO.
                    var verb = line.Split(' ')[0].ToUpperInvariant();
                    if (verb == "EHLO")
                        await writer.WriteLineAsync("250 localhost");
                    else if (verb == "DATA")
                    {
                        await writer.WriteLineAsync("354 end with <CRLF>.<CRLF>");
                        var data = new StringBuilder();
                        // Data lines are read up to a lone ".". A dot-stuffed line such as "..x"
                        // is restored to ".x", and each line gets CRLF back before MimeKit parses
                        // the text.
                        while ((line = await reader.ReadLineAsync()) != ".")
                            data.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
                        message = MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(data.ToString())));
                        await writer.WriteLineAsync("250 queued");
                    }
                    else if (verb == "QUIT")
                    {
                        await writer.WriteLineAsync("221 bye");
                        break;
                    }
                    else
                        await writer.WriteLineAsync("250 ok");
                }
                // The loop also ends when the client closes without QUIT. The message stays null
                // if no DATA was sent, and a second DATA replaces the first.
                return (commands, message);
            }
        }

        public void Dispose() => _listener.Stop();
    }
}
