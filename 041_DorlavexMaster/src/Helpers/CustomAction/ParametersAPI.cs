/*
 * Reads and writes named parameters for one custom action by filtering a shared parameter set on
 * both action ID and name. Get returns null for an unknown name. Set updates an existing parameter
 * through the context's update handler. For a new name, Set creates the parameter, storing the
 * value's ToString text.
 */
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.CustomActionsParameters;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.SharedModels.CustomActions;
using System;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Master.Helpers.CustomAction
{
	internal class ParametersAPI : IParametersAPI
	{
		public ParametersAPI(IParameterContext parameterContext, IDbSet<EFParameter> allParameters, int customActionID)
		{
			ParameterContext = parameterContext;
			AllParameters = allParameters;
			CustomActionID = customActionID;
		}

		private IDbSet<EFParameter> AllParameters { get; }
		private int CustomActionID { get; }
		private IParameterContext ParameterContext { get; }

		public string Get(string parameterName)
		{
			var parameter = GetParameterByNameForThisCustomAction(parameterName);
			return parameter != null ? parameter.Value : null;
		}

		public TypedParameterDTO GetTypedParameter(string parameterName)
		{
			var parameter = GetParameterByNameForThisCustomAction(parameterName);

			return parameter == null ? null : new TypedParameterDTO
			{
				Type = parameter.Type,
				Value = parameter.Value
			};
		}

		public void Set(string parameterName, dynamic parameterValue)
		{
			var parameter = GetParameterByNameForThisCustomAction(parameterName);

			if (parameter == null)
			{
				// The type is inferred only when a parameter is created: Date Time for a DateTime
				// value, Text for anything else.
				var type = parameterValue is DateTime ? "Date Time" : "Text";
				ParameterContext.Create(new Parameter
				{
					CustomActionID = CustomActionID,
					Name = parameterName,
					Value = parameterValue.ToString(),
					Type = type
				}, true);
				return;
			}

			ParameterContext.UpdateParameter.Handle(new CustomActionAPIParameterUpdateCommand(parameter, parameterValue));
		}

		private EFParameter GetParameterByNameForThisCustomAction(string parameterName)
		{
			// SingleOrDefault throws if two parameters of this action share a name, and returns
			// null if none match.
			return AllParameters.SingleOrDefault(param => param.CustomActionID == CustomActionID && param.Name == parameterName);
		}
	}
}
