/*
 * Represents the request body for one parameter, holding name, value and type as strings, and
 * ToModel validates them into a ConnectorParameter. Each conversion runs inside Result.Try, so one
 * that throws becomes an INVALID_VALUE message keyed by the field name. All three conversions run,
 * so every bad field is reported together.
 */
using CSharpFunctionalExtensions;
using Shared.Extensions;
using Shared.Validation;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Connectors
{
	public class ConnectorParameterDto
	{
		public Result<ConnectorParameter, MessageCollection> ToModel(int id = default)
		{
			// An id of 0 (the default) means a new parameter and maps to None; any other value is
			// cast to ConnectorParameterId.
			Result<ConnectorParameterId, MessageCollection> idRes = Result.Try(() => id == default ? ConnectorParameterId.None : (ConnectorParameterId)id).MapError(_ => new MessageCollection(new Message(nameof(id), "INVALID_VALUE")));

			Result<ConnectorParameterName, MessageCollection> nameRes = Result.Try(() => (ConnectorParameterName)Name).MapError(_ => new MessageCollection(new Message(nameof(Name), "INVALID_VALUE")));

			// When the string matches no enum value, reading Value throws inside Try and becomes
			// the type error.
			Result<ConnectorParameterType, MessageCollection> typeRes = Result.Try(() => Type.GetEnumValue<ConnectorParameterType>().Value)
				.MapError(_ => new MessageCollection(new Message(nameof(Type), "INVALID_VALUE")));

			if (idRes.IsSuccess && nameRes.IsSuccess && typeRes.IsSuccess)
			{
				return Result.Success<ConnectorParameter, MessageCollection>(new ConnectorParameter(idRes.Value, nameRes.Value, Value, typeRes.Value));
			}
			else
			{
				// Messages are listed in the order id, name, type; fields that converted
				// contribute empty lists.
				return Result.Failure<ConnectorParameter, MessageCollection>(new MessageCollection(new List<List<Message>>
				{
					idRes.IsFailure ? idRes.Error.Messages : new List<Message>(),
					nameRes.IsFailure ? nameRes.Error.Messages : new List<Message>(),
					typeRes.IsFailure ? typeRes.Error.Messages : new List<Message>(),
				}.SelectMany(x => x)));
			}
		}

		public string Name { get; set; }

		/// <summary>
		/// The value is passed through without checks.
		/// </summary>
		public string Value { get; set; }

		public string Type { get; set; }
	}
}
