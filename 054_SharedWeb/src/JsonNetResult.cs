/*
 * Writes an MVC action result as JSON using Json.NET instead of the framework serializer. The
 * static factories build an instance with AllowGet and optional extra response headers. The
 * constructor's default settings give camelCase property names and skip reference loops.
 * ExecuteResult checks the GET rule, sets the content type, headers and encoding on the response,
 * and then serializes Data into the body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Shared.Web
{
    public class JsonNetResult : JsonResult
    {
        public JsonNetResult()
        {
            // Property initializers in the factory run after this constructor, so instances built
            // by Json keep these settings unless they are replaced afterwards.
            Settings = new JsonSerializerSettings {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };
        }

        public JsonSerializerSettings Settings { get; private set; }
        public Dictionary<string, string> Headers { get; private set; }

        public static JsonNetResult Json (object data, Dictionary<string, string> headers = null) {
            return Json(data, null, null, JsonRequestBehavior.AllowGet, headers);
        }

        public static JsonNetResult JsonWithSettings(object data, JsonSerializerSettings settings, Dictionary<string, string> headers = null)
        {
            var jr = Json(data, null, null, JsonRequestBehavior.AllowGet, headers);
            // Replaces the whole settings object, so camelCase naming and loop skipping apply only
            // if the given settings include them.
            jr.Settings = settings;
            return jr;
        }

        public static JsonNetResult Json(object data, string contentType, System.Text.Encoding contentEncoding, JsonRequestBehavior behavior, Dictionary<string, string> headers = null)
        {
            return new JsonNetResult
            {
                Data = data,
                ContentType = contentType,
                ContentEncoding = contentEncoding,
                JsonRequestBehavior = behavior,
                Headers = headers
            };
        }

        public override void ExecuteResult(ControllerContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // The factories always pass AllowGet, so this applies only to instances built with the
            // plain constructor, which keep JsonResult's default of DenyGet.
            if (this.JsonRequestBehavior == JsonRequestBehavior.DenyGet && String.Equals(context.HttpContext.Request.HttpMethod, "GET", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("JSON GET is not allowed");
            }

            var response = context.HttpContext.Response;
            // A null or empty ContentType falls back to application/json.
            response.ContentType = string.IsNullOrEmpty(this.ContentType) ? "application/json" : this.ContentType;

            if (Headers != null)
            {
                foreach (var header in Headers)
                    response.AppendHeader(header.Key, header.Value);
            }

            if (this.ContentEncoding != null)
            {
                response.ContentEncoding = this.ContentEncoding;
            }

            // With null Data the content type, headers and encoding are still set, but no body is
            // written.
            if (this.Data == null)
            {
                return;
            }

            var serializer = JsonSerializer.Create(Settings);
            // The whole payload is serialized to an in-memory string first and then written to the
            // response in one call.
            using (var sw = new StringWriter())
            {
                serializer.Serialize(sw, this.Data);
                response.Write(sw.ToString());
            }
        }
    }
}
