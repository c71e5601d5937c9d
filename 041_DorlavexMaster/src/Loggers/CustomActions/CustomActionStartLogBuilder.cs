/*
 * Fluent builder for start logs; values not set stay at zero or the enum's default, and each Build
 * call assigns a fresh random ID.
 */
using System;

namespace Dorlavex.Master.Loggers.CustomActions;

public class CustomActionStartLogBuilder
{
    int _customActionID;

    CustomActionTrigger _trigger;

    public CustomActionStartLog Build()
    {
        // Calling Build twice gives two records with different IDs.
        return new CustomActionStartLog
        {
            ID = Guid.NewGuid(),
            CustomActionID = _customActionID,
            Trigger = _trigger
        };
    }

    public CustomActionStartLogBuilder WithCustomAction(int customActionID)
    {
        _customActionID = customActionID;
        return this;
    }

    public CustomActionStartLogBuilder WithTrigger(CustomActionTrigger value)
    {
        _trigger = value;
        return this;
    }
}
