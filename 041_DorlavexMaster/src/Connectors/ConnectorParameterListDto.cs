/*
 * Request body carrying a parameter list, empty rather than null by default.
 */
using System.Collections.Generic;

namespace Dorlavex.Master.Connectors
{
	public class ConnectorParameterListDto
	{
		public List<ConnectorParameterDto> Parameters { get; set; } = new List<ConnectorParameterDto>();
	}
}
