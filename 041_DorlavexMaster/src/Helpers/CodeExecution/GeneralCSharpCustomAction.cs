/*
 * Bundles one custom action's code, resolved parameter values and the means to build its
 * parameters API. CustomActionApiFactory copies Parameters into the run's dynamic parameters,
 * treating null as empty, and calls CreateParametersApi once per CreateFor.
 */
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers.CustomAction;
using Dorlavex.SharedModels.CustomActions;
using System.Collections.Generic;
using System.Data.Entity;

namespace Dorlavex.Master.Helpers.CodeExecution
{
	/// <summary>
	/// The C# code of a custom action with its resolved parameter values; its parameters API reads
	/// and writes the stored parameters of that custom action.
	/// </summary>
	public class GeneralCSharpCustomAction : ICSharpCodePackage
	{
		private GeneralCSharpCustomAction(int customActionID, IDbSet<EFParameter> allParameters, IParameterContext parameterContext, IDictionary<string, object> resolvedParameters, string code)
		{
			CustomActionID = customActionID;
			AllParameters = allParameters;
			ParameterContext = parameterContext;
			// Stored as passed in; this class makes no copy of the dictionary.
			Parameters = resolvedParameters;
			CodeText = code;
		}

		public string CodeText { get; }

		public IDictionary<string, object> Parameters { get; }

		private int CustomActionID { get; }
		private IDbSet<EFParameter> AllParameters { get; }
		private IParameterContext ParameterContext { get; }

		/// <summary>
		/// Each call builds a new ParametersAPI over the same parameter set, context and custom
		/// action ID.
		/// </summary>
		public IParametersAPI CreateParametersApi() => new ParametersAPI(ParameterContext, AllParameters, CustomActionID);

		/// <summary>
		/// The constructor is private, so instances come only from this method.
		/// </summary>
		public static GeneralCSharpCustomAction FromCustomAction(int customActionID, IDbSet<EFParameter> allParameters, IParameterContext parameterContext, IDictionary<string, object> resolvedParameters, string code)
			=> new GeneralCSharpCustomAction(customActionID, allParameters, parameterContext, resolvedParameters, code);
	}
}
