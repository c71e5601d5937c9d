using System;

namespace Dorlavex.Master.Contexts.Login;

[Dunet.Union]
public abstract partial record LoginAttempt
{
    public sealed partial record Allowed;

    public sealed partial record Denied(
        DateTimeOffset NextAllowedAttemptTime,
        DateTimeOffset LastAttemptTime,
        int RemainingLoginAttempts
    );
}
