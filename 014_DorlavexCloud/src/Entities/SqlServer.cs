/*
 * Entity for a SQL server in a region, holding its address and its own SQL login, with the
 * organisations hosted on it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Dorlavex.Cloud.Entities
{
    public class SqlServer
    {
        public SqlServer()
        {
            Organisations = new HashSet<Organisation>();
        }

        public int ID { get; set; }
        public string Name { get; set; }
        public int? RegionID { get; set; }
        public string Server { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        public virtual Region Region { get; set; }
        public virtual ICollection<Organisation> Organisations { get; set; }

        /// <summary>
        /// A connection string to the named database on this server, signed in with the server's
        /// SQL login.
        /// </summary>
        public string ConnectionString(string database)
        {
            // Unlike the connection strings on Organisation, this one signs in with the server's
            // Username and Password. It makes no check on the server or the database name.
            return new SqlConnectionStringBuilder
            {
                DataSource = Server,
                InitialCatalog = database,
                UserID = Username,
                Password = Password
            }.ConnectionString;
        }
    }
}
