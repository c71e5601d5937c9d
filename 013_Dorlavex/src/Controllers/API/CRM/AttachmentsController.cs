/*
 * Manages files attached to CRM activities: upload from a multipart request, download as a file,
 * listing per activity, and deletion by one id or a list. Stored bytes travel in Attachment.Data.
 * The listing strips them so that only metadata is returned.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;

using Dorlavex.CRM.Models;

using Shared.Helpers;

namespace Dorlavex.Controllers.API.CRM
{
	[RoutePrefix("crm/api/attachments")]
	public class AttachmentsController : BaseApiController
    {
		[HttpDelete, Route("{id}")]
		public void Delete(int id)
		{
			AppContext.CRM.Attachments.Delete(id);
		}

		[HttpDelete, Route("")]
		public void Delete([FromUri] List<int> ids)
		{
			AppContext.CRM.Attachments.Delete(ids);
		}

		[HttpGet, Route("{id}")]
		public HttpResponseMessage Download(int id)
		{
			var attachment = AppContext.CRM.Attachments.GetByID(id);

			var result = new HttpResponseMessage(HttpStatusCode.OK);
			result.Content = new ByteArrayContent(attachment.Data);
			result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");
			result.Content.Headers.ContentDisposition.FileName = attachment.FileName;
			// The content type is derived from the file name through GetMimeTypeFromFilename.
			result.Content.Headers.ContentType = new MediaTypeHeaderValue(Shared.Utilities.GetMimeTypeFromFilename(attachment.FileName));

			return result;
		}

		[HttpGet, Route("~/crm/api/activities/{activityID}/attachments")]
		public IEnumerable<Attachment> GetAttachmentsForActivity(int activityID, [FromUri] PageRequest request)
		{
			var results = AppContext.CRM.Attachments.GetAttachmentsForActivity(activityID, request);

			AddEnumerableHeaders(results.TotalCount);

			// Data is cleared on each result as the sequence is enumerated during serialization,
			// so listings carry no file bytes.
			return results.Results.Select(i =>
			{
				i.Data = null;
				return i;
			});
		}

		[HttpPost, Route("{activityID}")]
		public void Post([FromUri]int activityID)
		{
			var attachment = new Attachment();
			// Only the first uploaded file is read. The display name comes from the form field
			// called name.
			var requestFile = HttpContext.Current.Request.Files.Count > 0 ? HttpContext.Current.Request.Files[0] : null;

			// Capacity equals the upload length, so GetBuffer returns exactly the copied bytes
			// without a second copy.
			using (var ms = new MemoryStream((int)requestFile.InputStream.Length))
			{
				requestFile.InputStream.CopyTo(ms);
				attachment.Data = ms.GetBuffer();
			}

			var name = HttpContext.Current.Request.Form.Get("name");
			attachment.ActivityID = activityID;
			attachment.Name = name;
			attachment.FileName = Path.GetFileName(requestFile.FileName);
			// Extension is the text after the last dot. For example, report.final.pdf gives pdf,
			// and a name without a dot gives the whole name.
			attachment.Extension = requestFile.FileName.Split('.').Last();
			AppContext.CRM.Attachments.Create(attachment);
		}
	}
}
