/*
 * Chooses where token identity comes from: on premise, the instance UUID and optional customer
 * UUID are parsed from the local JWT settings, while on the cloud the query's organisation and
 * customer UUIDs are used.
 */
namespace Dorlavex.Controllers.API.Authentication;

using System;
using Master.Repositories;
using Shared.CQS;

public class GetTokenGenerationParameters : IQueryHandler<GetTokenGenerationParametersQuery, TokenGenerationParameters>
{
	public TokenGenerationParameters Handle(GetTokenGenerationParametersQuery query)
	{
		if (query.IsOnCloud == false)
		{
			// Guid.Parse throws on a missing or malformed instance UUID, while a null or empty
			// customer UUID becomes null.
			return new TokenGenerationParameters()
			{
				Settings = query.LocalSettings,
				UUID = Guid.Parse(query.LocalSettings.InstanceUUID),
				CustomerUUID = string.IsNullOrEmpty(query.LocalSettings.CustomerUUID)
					? null
					: Guid.Parse(query.LocalSettings.CustomerUUID),
			};
		}
		else
		{
			return new TokenGenerationParameters()
			{
				Settings = query.LocalSettings,
				UUID = query.OrganisationUUID,
				CustomerUUID = query.CustomerUUID,
			};
		}
	}
}
