/*
 * Folder with an ID and a settable collection of a generic dashboard type.
 */
using System.Collections.Generic;

namespace Dorlavex.Master.Models
{
    public interface IFolder<TDashboard>
	{
		int ID { get; set; }
		ICollection<TDashboard> Dashboards { get; set; }
	}
}
