/*
 * Validates a whole collection of models before the wrapped handler runs. A collection validator
 * first checks the set as a whole. Its message list then gathers, for each model, the messages of
 * a singular validator built against the other models and the command's external factories. Each
 * singular message has its Property prefixed with the model's identifier, and any message at all
 * stops the command with one NotValidException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.FS.Models;
using Dorlavex.FS.Validation;
using Shared.CQS;
using Shared.Exceptions;
using Shared.Extensions;
using Shared.Validation;

namespace Dorlavex.FS.Handlers
{
    internal class UpdateOrReplaceModelCollectionValidationDecorator<TCommand, TModel> : ICommandHandler<TCommand>
        where TCommand : IUpdateOrReplaceModelCollectionCommand<TModel>
        where TModel : class, IIdentifiableInValidationResult
    {
        public UpdateOrReplaceModelCollectionValidationDecorator(ICommandHandler<TCommand> decorated, ISingularModelValidatorFactory<TModel> singularModelValidatorFactory, IUpdateOrReplaceModelCollectionValidator<TModel> collectionValidator)
        {
            Decorated = decorated ?? throw new ArgumentNullException(nameof(decorated));
            SingularModelValidatorFactory = singularModelValidatorFactory ?? throw new ArgumentNullException(nameof(singularModelValidatorFactory));
            CollectionValidator = collectionValidator ?? throw new ArgumentNullException(nameof(collectionValidator));
        }

        protected ISingularModelValidatorFactory<TModel> SingularModelValidatorFactory { get; }

        private IUpdateOrReplaceModelCollectionValidator<TModel> CollectionValidator { get; }

        private ICommandHandler<TCommand> Decorated { get; }

        public void Handle(TCommand command)
        {
            // A null collection is rejected before validation, because every later step enumerates
            // it.
            if (command.Models == null)
            {
                throw new ArgumentNullException(paramName: "command.Models");
            }

            Validate(command.Models, command.ExternalValidatorFactories);
            Decorated.Handle(command);
        }

        private void Validate(IEnumerable<TModel> models, IEnumerable<ISingularModelValidatorFactory<TModel>> externalValidatorFactories)
        {
            // This list is extended in place below, so collection-level messages come first in the
            // report.
            var messages = CollectionValidator.ValidateAndReturnMessages(models);

            foreach (var model in models)
            {
                // models is enumerated again for each model, so any deferred query behind it
                // reruns on every pass.
                var singularValidator = SingularModelValidatorFactory.CreateValidator(models.ExceptReference(model), externalValidatorFactories);
                var singularModelMessage = singularValidator.ValidateAndReturnMessages(model);

                messages.AddRange(singularModelMessage.Select(message =>
                {
                    var prefixedMessage = message;
                    // For identifier S1 and property Name the result is S1.Name, which shows which
                    // model a message belongs to.
                    prefixedMessage.Property = model.GetIdentifier() + "." + message.Property;
                    return prefixedMessage;
                }));
            }

            if (messages.Any())
            {
                throw new NotValidException(new Report(messages: messages));
            }
        }
    }
}
