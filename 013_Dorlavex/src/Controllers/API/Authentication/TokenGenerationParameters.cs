/*
 * Holds the signing settings and the instance and optional customer UUIDs that go into generated
 * tokens.
 */
namespace Dorlavex.Controllers.API.Authentication;

using System;
using Dorlavex.Master.Repositories;

public class TokenGenerationParameters
{
	public Guid? CustomerUUID { get; set; }
	public IJWTTokenSettingsRepository Settings { get; set; }

	public Guid UUID { get; set; }
}
