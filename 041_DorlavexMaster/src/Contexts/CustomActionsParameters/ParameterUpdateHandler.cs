/*
 * Applies an inbound parameter model onto the stored parameter entity. The caller must be
 * privileged and the model must pass the injected validation; its properties are then copied over,
 * while the stored sequence and, optionally, the stored value are kept. The handler itself saves
 * nothing.
 */
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.SharedModels;
using Shared.Extensions;
using Shared.ContextHelpers;
using System.Data.Entity;
using System;
using Shared.CQS;
using Shared.Exceptions;

namespace Dorlavex.Master.Contexts.CustomActionsParameters
{
    internal class ParameterUpdateHandler : ICommandHandler<IParameterUpdateCommand>
    {
        public ParameterUpdateHandler(IDbSet<EFParameter> allParameters, IAuthorisationRequestor authorisationRequestor, Action<Parameter, bool> validationAction)
        {
            AllParameters = allParameters;
            AuthorisationRequestor = authorisationRequestor;
            ValidationAction = validationAction;
        }

        private IDbSet<EFParameter> AllParameters { get; }
        private Action<Parameter, bool> ValidationAction { get; }
        private IAuthorisationRequestor AuthorisationRequestor { get; }

        public void Handle(IParameterUpdateCommand command)
        {
            // This check runs first, so an unprivileged caller never reaches validation or the
            // lookup.
            if (AuthorisationRequestor.IsPrivilegedUser() == false)
            {
                throw new NotAuthorisedException();
            }

            ValidationAction(command.InboundModel, command.BypassSolutionLock);
            EFParameter parameter = AllParameters.FindOrThrowNotFound<EFParameter, Parameter>(command.InboundModel.ID);

            // Both values are captured before the copy so they can be written back over whatever
            // the copy brought in.
            var parameterSequence = parameter.Sequence;
            var originalValue = parameter.Value;

            parameter.CopyProperties(command.InboundModel, null, null, null);
            parameter.Sequence = parameterSequence;

            if (command.ShouldSkipUpdatingValue)
            {
                parameter.Value = originalValue;
            }
        }
    }
}
