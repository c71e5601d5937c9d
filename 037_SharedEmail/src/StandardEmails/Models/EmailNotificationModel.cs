/*
 * Carries the notification email fields and copies them into a template context under fixed lower
 * camel-case keys; renaming a key changes what a template sees.
 */
using System.Collections.Generic;
using Shared.Email.StandardEmails.Templating;

namespace Shared.Email.StandardEmails.Models
{
	public class EmailNotificationModel : ITemplateModel
	{
		public string Title { get; set; }
		public string Greeting { get; set; }
		public string LogoLink { get; set; }
		public string Message { get; set; }
		public string ProductLink { get; set; }
		
		public void AddToContext(IDictionary<string, object> context)
		{
			context["title"] = Title;
			context["greeting"] = Greeting;
			context["logoLink"] = LogoLink;
			context["message"] = Message;
			context["productLink"] = ProductLink;
		}
	}
}
