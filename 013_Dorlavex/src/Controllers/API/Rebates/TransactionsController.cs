/*
 * Builds a downloadable export of rebate transactions. The request arrives as a JSON string
 * wrapped in JSONExport and is parsed into a DownloadRequest, which picks the calculation/rebate
 * pairs, file type, sort and transaction type for the exporter. The exporter writes the file under
 * a per-user temp folder, and that file is then streamed back as an attachment.
 */
using Newtonsoft.Json;
using Dorlavex.Loggers;
using Dorlavex.Models;
using Dorlavex.Models.QueryExporters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using Dorlavex.Rebates;
using Dorlavex.Rebates.Models;

namespace Dorlavex.Controllers.API.Rebates
{
    [RoutePrefix("rebates/api/transactions")]
    public class TransactionsController : BaseApiController
    {
        #region Inner Classes

        public class DownloadRequest
        {
            public List<KeyValuePair<int, int>> CalculationIDToRebateIDPairs { get; set; }
            public string FileType { get; set; }
            public int projectID { get; set; }
            public string SortColumn { get; set; }
            public string SortDirection { get; set; }
            public string TransactionType { get; set; }
        }

        public class JSONExport
        {
            public string jsonExport { get; set; }
        }

        #endregion

        /// <summary>
        /// Exports the transactions described by the JSON download request to a file and returns it as an attachment
        /// </summary>
        /// <param name="jsonExport"></param>
        /// <returns></returns>
        [HttpPost, Route("download")]
        public FileHttpResponseMessage Download(JSONExport jsonExport)
        {
            //--Check & Setup
            DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
            // The body carries the request as a JSON string inside jsonExport, so it is parsed
            // here rather than bound directly.
            var downloadRequest = JsonConvert.DeserializeObject<DownloadRequest>(jsonExport.jsonExport);
            var calculationToRebateIdPairs = downloadRequest.CalculationIDToRebateIDPairs;

            // A null or empty pair list means the whole project: the exporter supplies the pairs
            // for downloadRequest.projectID.
            if (calculationToRebateIdPairs == null || calculationToRebateIdPairs.Count == 0)
                calculationToRebateIdPairs = AppContext.Rebates.TransactionExporter.GetCalculationIDToRebateIDPairs(downloadRequest.projectID);

            var user = AppContext.Master.User;
            // For example, user ID 42 gives the folder User42/RebatesExports under the temp files
            // location, which keeps each user's exports apart.
            var tempExportsPath = Path.Combine(AppContext.GetTempFilesLocation(), "User" + user.ID.ToString(), "RebatesExports");
            var filePath = AppContext.Rebates.TransactionExporter.CreateFilePath(user, calculationToRebateIdPairs, downloadRequest.projectID, downloadRequest.FileType, tempExportsPath);
            var downloadedFilename = Path.GetFileName(filePath);

            DocumentExporter.SpireLicence();
            AppContext.Rebates.TransactionExporter.CreateAndExportFile(downloadRequest.TransactionType, calculationToRebateIdPairs, downloadRequest.FileType,
                filePath, downloadRequest.SortColumn, downloadRequest.SortDirection);

            // The stream is not disposed here; StreamContent takes it over and disposes it along
            // with the response content.
            var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);

            var result = new FileHttpResponseMessage(filePath)
            {
                StatusCode = HttpStatusCode.OK,
                Content = new StreamContent(stream)
            };
            // An attachment disposition carrying the generated file's own name tells the client to
            // save the file rather than display it.
            result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
            {
                FileName = downloadedFilename
            };
            return result;
        }
    }
}
