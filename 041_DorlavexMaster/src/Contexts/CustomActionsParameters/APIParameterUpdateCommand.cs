/*
 * Parameter update command for API input that skips value updates for secrets sent without a
 * value.
 */
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts.CustomActionsParameters;

public class APIParameterUpdateCommand(Parameter model) : ParameterUpdateCommand(model, false)
{
    /// <summary>
    /// Both conditions must hold, so a null value on a non-Secret type is not skipped.
    /// </summary>
    public override bool ShouldSkipUpdatingValue => InboundModel.Type == "Secret" && InboundModel.Value == null;
}
