/*
 * API view of a defined period with an ID and a required name. FromContextModel fills it from a
 * DefinedPeriod through the CopyProperties extension.
 */
using Dorlavex.Master.Models;
using Shared.Extensions;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Models.API
{
	public class ApiDefinedPeriod
	{
		public int ID { get; set; }

		[Required(ErrorMessage = "REQUIRED_PROPERTY")]
		public string Name { get; set; }

		public static ApiDefinedPeriod FromContextModel(DefinedPeriod contextDefinedPeriod)
		{
			ApiDefinedPeriod apiDefinedPeriod = new ApiDefinedPeriod();
			apiDefinedPeriod.CopyProperties(contextDefinedPeriod);
			return apiDefinedPeriod;
		}
	}
}
