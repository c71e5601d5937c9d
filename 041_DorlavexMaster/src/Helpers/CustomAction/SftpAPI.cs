/*
 * Wraps an SSH.NET SftpClient. Callers build a password or private-key auth method, turn it into a
 * ConnectionInfo, then call Connect, which opens the client that upload, download and listing
 * share. Connect must come first, because those three use Client without a null check. Disconnect
 * and Dispose do nothing when no client exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dorlavex.SharedModels.CustomActions;
using Renci.SshNet;
using Renci.SshNet.Sftp;

namespace Dorlavex.Master.Helpers.CustomAction
{
    public class SftpAPI : ISftpAPI
    {
        private SftpClient Client { get; set; }

        public void Connect(ConnectionInfo connectionInfo)
        {
            // Any earlier client is disposed before being replaced, so calling Connect again
            // doesn't leave the old session open.
            Client?.Dispose();
            Client = new(connectionInfo);
            Client.Connect();
        }

        public ConnectionInfo ConnectionInfo(string host, int port, string username, object auth)
        {
            if (auth is PasswordAuthenticationMethod || auth is PrivateKeyAuthenticationMethod)
            {
                // The dynamic cast defers constructor binding to run time, using the auth object's
                // actual type.
                return new ConnectionInfo(host, port, username, (dynamic)auth);
            }
            else
            {
                // Null and every other type end up here.
                throw new Exception("Invalid authentication type. Authentication type must be either PasswordAuthenticationMethod or PrivateKeyAuthenticationMethod.");
            }
        }

        public void UploadFile(string path, Stream stream)
        {
            Client.UploadFile(stream, path);
        }

        public void Disconnect()
        {
            Client?.Disconnect();
        }

        public void Dispose()
        {
            Client?.Dispose();
        }

        public void DownloadFile(string filePath, Stream fileStream)
        {
            Client.DownloadFile(filePath, fileStream);
        }

        public IEnumerable<SftpFile> ListFilesInDirectory(string path)
        {
            return Client.ListDirectory(path);
        }

        public PasswordAuthenticationMethod PasswordAuthentication(string username, string password)
        {
            return new PasswordAuthenticationMethod(username, password);
        }

        public PrivateKeyAuthenticationMethod PrivateKeyAuthentication(string username, string keyPath, string password = null)
        {
            // With a null password the key file is loaded as is; otherwise the password is used to
            // open it.
            var key = password == null ? new PrivateKeyFile(keyPath) : new PrivateKeyFile(keyPath, password);
            return new PrivateKeyAuthenticationMethod(username, key);
        }
    }
}
