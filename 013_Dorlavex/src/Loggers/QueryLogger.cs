/*
 * Writes each executed query as one JSON record to the NLog logger named "RecordedQueries". Every
 * record gets a fresh GUID next to the database ID, optional user ID, table request and query XML.
 */
using Newtonsoft.Json;
using NLog;
using Dorlavex.Identity;
using Dorlavex.ProcessedQueryResult.ResultModels;
using StandardResult = Dorlavex.ProcessedQueryResult.ResultModels.StandardResult;
using Dorlavex.QueryModels;
using Shared;
using System;
using ILogger = NLog.ILogger;

namespace Dorlavex.Loggers
{
    public static class QueryLogger
    {
        public static void Log(int databaseID, int? userID, StandardResult.TableRequest tableRequest, QueryXml queryXml)
        {
            var log = new QueryLog
            {
                ID = Guid.NewGuid(),
                DatabaseID = databaseID,
                UserID = userID,
                TableRequest = tableRequest,
                QueryXml = queryXml
            };

            var logger = LogManager.GetLogger("RecordedQueries");
            // Formatting.None keeps each record on a single line. Property names are shaped by the
            // CamelCaseExceptDictionaryKeysResolver contract resolver.
            logger.Info(JsonConvert.SerializeObject(log, Formatting.None, new JsonSerializerSettings()
            {
                ContractResolver = new CamelCaseExceptDictionaryKeysResolver()
            }));
        }

        /// <summary>
        /// The private shape of one serialized record. A null UserID is written as a JSON null.
        /// </summary>
        private class QueryLog
        {
            public Guid ID { get; set; }
            public int DatabaseID { get; set; }
            public int? UserID { get; set; }
            public StandardResult.TableRequest TableRequest { get; set; }
            public QueryXml QueryXml { get; set; }
        }
    }
}
