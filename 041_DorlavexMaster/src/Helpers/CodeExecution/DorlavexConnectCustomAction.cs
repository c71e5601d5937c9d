using Dorlavex.SharedModels.CustomActions;
using System.Collections.Generic;

namespace Dorlavex.Master.Helpers.CodeExecution
{
	/// <summary>
	/// The C# code of a connector branch; its parameters come from the connector's parameters API,
	/// so it carries no resolved parameter values of its own.
	/// </summary>
	public class DorlavexConnectCustomAction : ICSharpCodePackage
	{
		public DorlavexConnectCustomAction(IParametersAPI parametersApi, string code)
		{
			ParametersApi = parametersApi;
			CodeText = code;
		}

		public string CodeText { get; }

		public IDictionary<string, object> Parameters { get; } = new Dictionary<string, object>();

		private IParametersAPI ParametersApi { get; }

		public IParametersAPI CreateParametersApi() => ParametersApi;
	}
}
