/*
 * Builds a JSON-ready summary of a presentation. The constructor copies its ID, name, description,
 * owner and modified time, plus the user's language. PresentationJson serializes it with the
 * global identifier converters, so OwnerID leaves as a global user ID.
 */
using Dorlavex.Controllers.ExternalFrontendAssets;
using Dorlavex.Identity;
using Dorlavex.Master.Models;
using Dorlavex.Models.Master;
using System;
using System.IO;
using Shared.Extensions;

namespace Dorlavex.ViewModels
{
	public class PresentationViewModel
	{
		public PresentationViewModel(DorlavexMaster master, Presentation presentation)
			: this()
		{
			ID = presentation.ID;
			Name = presentation.Name;
			Description = presentation.Description;
			OwnerID = presentation.OwnerID;
			ModifiedOn = presentation.ModifiedOn;
			// No user, or a user with no language, gives the default culture.
			UserLanguage = master.User?.Language ?? LanguageHelper.GetDefaultCulture();
		}

		private PresentationViewModel()
		{
		}

		public int ID { get; set; }

		[Newtonsoft.Json.JsonConverter(typeof(GlobalIdentifierNullableConverter<UserId>))]
		public int? OwnerID { get; set; }

		public string Name { get; set; }
		public string Description { get; set; }

		public DateTime ModifiedOn { get; set; }

		public string UserLanguage { get; set; }

		[Newtonsoft.Json.JsonIgnore]
		public LoadedAssetContent FsAppAssets { get; set; }

		/// <summary>
		/// <code>PresentationViewModel</code> as <code>JSON</code>, using <code>Newtonsoft.Json</code>.
		/// </summary>
		public string PresentationJson(IGlobalIdentifierLookup globalIdentifierLookup)
		{
			using (var stringWriter = new StringWriter())
			using (var jsonWriter = new Newtonsoft.Json.JsonTextWriter(stringWriter))
			{
				var jsonInfo = new Newtonsoft.Json.JsonSerializer();
				// FsAppAssets is left out of the output by its JsonIgnore attribute.
				jsonInfo.Converters.AddGlobalIdentifierJsonConverters(globalIdentifierLookup);
				jsonInfo.Serialize(jsonWriter, this);
				return stringWriter.ToString();
			}
		}
	}
}
