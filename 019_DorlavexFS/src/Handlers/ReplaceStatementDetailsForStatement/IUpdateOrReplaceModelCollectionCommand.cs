using Dorlavex.FS.Models;
using Dorlavex.FS.Validation;
using Shared.CQS;
using System.Collections.Generic;

namespace Dorlavex.FS.Handlers
{
    /// <summary>
    /// A command used to control which models from the database will be modified. Only the models that are missing from
    /// the list will be removed and all new models will be added.
    /// </summary>
    public interface IUpdateOrReplaceModelCollectionCommand<TModel> : ICommand where TModel : class, IIdentifiableInValidationResult
    {

        /// <summary>
        /// The collection of models which the database will be synchronized with
        /// </summary>
        IEnumerable<TModel> Models { get; set; }

        /// <summary>
        /// The ID of the statement, to be used in later processing
        /// </summary>
        int StatementID { get; set; }

        /// <summary>
        /// An optional set of validators meant to be run externally. These are externally
        /// provided because internally only certain information can be passed to 
        /// validators, where as in this externally case, the full set of information
        /// regarding the statement (and the models, which are also passed to the validator)
        /// can be provided. Could be null.
        /// </summary>
        IEnumerable<ISingularModelValidatorFactory<TModel>>? ExternalValidatorFactories { get; }

    }
}
