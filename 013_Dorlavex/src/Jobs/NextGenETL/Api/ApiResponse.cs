/*
 * Immutable record pairing a status and message with optional start and end times.
 */
using System;

namespace Dorlavex.Jobs.NextGenETL.Api;

public record ApiResponse(ResponseStatus Status, string Message, DateTime? Start, DateTime? End);
