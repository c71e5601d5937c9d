namespace Dorlavex.Content.email
{
	[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
	[System.Diagnostics.DebuggerNonUserCode]
	public class EmailTemplates
	{
		private static System.Resources.ResourceManager resourceMan;

		private static System.Globalization.CultureInfo resourceCulture;

		internal EmailTemplates()
		{
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		public static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					resourceMan = new System.Resources.ResourceManager("Dorlavex.Content.email.EmailTemplates", typeof(EmailTemplates).Assembly);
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

		public static string BuildFailureNotification => ResourceManager.GetString("BuildFailureNotification", resourceCulture);

		public static string CRMAgenda => ResourceManager.GetString("CRMAgenda", resourceCulture);

		public static string CRMNotification => ResourceManager.GetString("CRMNotification", resourceCulture);

		public static string Subscription => ResourceManager.GetString("Subscription", resourceCulture);

		public static string SyncFailureNotification => ResourceManager.GetString("SyncFailureNotification", resourceCulture);

		public static string UserAccountLockoutNotification => ResourceManager.GetString("UserAccountLockoutNotification", resourceCulture);
	}
}
