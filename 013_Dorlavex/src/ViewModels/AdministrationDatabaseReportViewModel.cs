using System;
using Dorlavex.Database.Metadata;
using Dorlavex.Models.Master;

namespace Dorlavex.ViewModels
{
	/// <summary>
	/// Used to render the database report that is available to admins in the UI.
	/// </summary>
	public class AdministrationDatabaseReportViewModel
	{
		/// <summary>
		/// Backs the admin database report view.
		/// </summary>
		public Dorlavex.Models.Master.Database Database { get; set; }


		public DatabaseMetadata DatabaseMetadata { get; set; }


		/// <summary>
		/// Start data for grid data.
		/// </summary>
		public DateTime FromDate { get; set; }
	}
}
