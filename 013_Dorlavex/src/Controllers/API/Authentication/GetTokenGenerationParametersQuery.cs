namespace Dorlavex.Controllers.API.Authentication;

using System;
using Master.Repositories;
using Shared.CQS;

/// <summary>
/// Input for GetTokenGenerationParameters. LocalSettings is returned as the settings in both modes,
/// but its UUIDs are only read on-premise.
/// </summary>
public class GetTokenGenerationParametersQuery : IQuery<TokenGenerationParameters>
{
	/// <summary>
	/// The customer the JWT token is being generated for, if any.
	/// Will be populated when a tenant is present on the users request.
	/// </summary>
	public Guid? CustomerUUID { get; set; }

	/// <summary>
	/// Whether the code is running on the Dorlavex Cloud environment,
	/// or running on a standalone instance which has its own settings.
	/// </summary>
	public bool IsOnCloud { get; set; }

	/// <summary>
	/// The settings for the JWT tokens that are stored on the instance.
	/// </summary>
	public IJWTTokenSettingsRepository LocalSettings { get; set; }

	/// <summary>
	/// The GUID of the organisation, when running on the Dorlavex cloud.
	/// </summary>
	public Guid OrganisationUUID { get; set; }
}
