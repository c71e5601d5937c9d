/*
 * Converts parameter DTOs to models, all as new parameters with ID None, and combines the per-item
 * results into one.
 */
using CSharpFunctionalExtensions;
using Shared.Validation;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Connectors
{
	public static class ConnectorParameterDtoExtensions
	{
		public static Result<IEnumerable<ConnectorParameter>, MessageCollection> ToModels(this IEnumerable<ConnectorParameterDto> dtos)
		{
			return dtos.Select(dto => dto.ToModel()).Combine();
		}
	}
}
