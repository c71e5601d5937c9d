/*
 * Serves REST endpoints for rebate attachments: delete one or several, download one as a file,
 * list a rebate's attachments and upload a new one from a multipart form. Download returns the
 * stored bytes with a content disposition and a MIME type taken from the filename. The list clears
 * each item's Data so that no file bytes travel with it.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Http;
using System.IO;
using System.Linq;
using Dorlavex.Rebates.Models;
using Shared;
using Shared.Helpers;

namespace Dorlavex.Controllers.API.Rebates
{
	[RoutePrefix("rebates/api/attachments")]
	public class RebatesAttachmentsController : BaseApiController
	{
        [HttpDelete, Route("{id}")]
		public void Delete(int id)
		{
			Loggers.DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
			AppContext.Rebates.Attachments.Delete(id);
        }

		/// <summary>
		/// The IDs bind from the query string, for example ?ids=3&amp;ids=7.
		/// </summary>
		[HttpDelete, Route("")]
		public void Delete([FromUri] List<int> ids)
		{
			Loggers.DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
			AppContext.Rebates.Attachments.Delete(ids);
        }

		[HttpGet, Route("{id}")]
		public System.Net.Http.HttpResponseMessage Download(int id)
		{
			Loggers.DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
			var attachment = AppContext.Rebates.Attachments.GetByID(id);

			var response = new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.OK) {Content = new System.Net.Http.ByteArrayContent(attachment.Data)};
			response.Content.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("attachment");
			response.Content.Headers.ContentDisposition.FileName = attachment.FileName;
			// The MIME type is picked from the stored filename's extension.
			response.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(Utilities.GetMimeTypeFromFilename(attachment.FileName));

			return response;
        }

		[HttpGet, Route("~/rebates/api/rebates/{rebateID}/attachments")]
		public IEnumerable<Attachment> GetAllForRebate(int rebateID, [FromUri] PageRequest request)
		{
			Loggers.DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
			var result = AppContext.Rebates.Attachments.GetAllForRebate(rebateID, request);
			AddEnumerableHeaders(result.TotalCount);
			// Data is nulled on each returned object as the lazy Select is enumerated, so the
			// listing carries metadata only.
			return result.Results.Select(a => {a.Data = null; return a;});
        }

		[HttpPost, Route("{rebateID}")]
		public void Post([FromUri]int rebateID)
		{
			Loggers.DorlavexLogger.LogHitRestEndpoint(AppContext, HttpContext.Current.Request);
			var setup = new Attachment();

			// Only the first uploaded file in the request is used.
			var attachmentFile = HttpContext.Current.Request.Files.Count > 0 ? HttpContext.Current.Request.Files[0] : null;
			// Capacity is preset to the input length, so after the copy GetBuffer returns an array
			// exactly as long as the file.
			using (var memoryStream = new MemoryStream((int)attachmentFile.InputStream.Length)) {
				attachmentFile.InputStream.CopyTo(memoryStream);
				setup.Data = memoryStream.GetBuffer();
			}

			setup.RebateID = rebateID;
			// NameValueCollection.Get returns null when the form field is absent.
			setup.Name = HttpContext.Current.Request.Form.Get("name");
			// Strips any directory part sent by the client, so "C:\docs\a.pdf" is stored as
			// "a.pdf".
			setup.FileName = Path.GetFileName(attachmentFile.FileName);
			setup.Description = HttpContext.Current.Request.Form.Get("description");

			AppContext.Rebates.Attachments.Create(setup);
		}
	}
}
