namespace Dorlavex.Content.help
{
	[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
	[System.Diagnostics.DebuggerNonUserCode]
	public class HelpURL
	{
		private static System.Resources.ResourceManager resourceMan;

		private static System.Globalization.CultureInfo resourceCulture;

		internal HelpURL()
		{
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		public static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					resourceMan = new System.Resources.ResourceManager("Dorlavex.Content.help.HelpURL", typeof(HelpURL).Assembly);
				}
				return resourceMan;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		public static System.Globalization.CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		public static string Dialog_AdvancedSearch => ResourceManager.GetString("Dialog_AdvancedSearch", resourceCulture);

		public static string Dialog_BulkUpdate => ResourceManager.GetString("Dialog_BulkUpdate", resourceCulture);

		public static string Dialog_CustomMode => ResourceManager.GetString("Dialog_CustomMode", resourceCulture);

		public static string Dialog_CustomProperties => ResourceManager.GetString("Dialog_CustomProperties", resourceCulture);

		public static string Dialog_EditWidget => ResourceManager.GetString("Dialog_EditWidget", resourceCulture);

		public static string Dialog_ExternalLinks => ResourceManager.GetString("Dialog_ExternalLinks", resourceCulture);

		public static string Dialog_MeasuresFormatting => ResourceManager.GetString("Dialog_MeasuresFormatting", resourceCulture);

		public static string Dialog_MeasuresFormattingStringBuilder => ResourceManager.GetString("Dialog_MeasuresFormattingStringBuilder", resourceCulture);

		public static string Dialog_NestedTable => ResourceManager.GetString("Dialog_NestedTable", resourceCulture);

		public static string Dialog_Period_Custom => ResourceManager.GetString("Dialog_Period_Custom", resourceCulture);

		public static string Dialog_Period_Defined => ResourceManager.GetString("Dialog_Period_Defined", resourceCulture);

		public static string Dialog_SaveFavourite => ResourceManager.GetString("Dialog_SaveFavourite", resourceCulture);

		public static string Dialog_ShareDashboard => ResourceManager.GetString("Dialog_ShareDashboard", resourceCulture);

		public static string Dialog_ShareFavourite => ResourceManager.GetString("Dialog_ShareFavourite", resourceCulture);

		public static string Dialog_Value => ResourceManager.GetString("Dialog_Value", resourceCulture);

		public static string Help => ResourceManager.GetString("Help", resourceCulture);

		public static string MobileHelp => ResourceManager.GetString("MobileHelp", resourceCulture);
	}
}
