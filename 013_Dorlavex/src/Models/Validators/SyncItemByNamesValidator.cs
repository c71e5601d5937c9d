/*
 * Validator for SyncItemByNames that adds no rules of its own: ValidateModel returns an empty set,
 * and its report is labelled with the SyncItem language string.
 */
using Dorlavex.Models.WebApi;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Dorlavex.Models.Validators;

namespace Dorlavex.Models.Validators
{
    public class SyncItemByNamesValidator : WebApiModelValidator<SyncItemByNames>
    {
        public SyncItemByNamesValidator(SyncItemByNames syncItem) : base(syncItem, Dorlavex.MultiLingual.LanguageResources.Language.SyncItem) { }
        protected override HashSet<ValidationResult> ValidateModel()
        {
            return new HashSet<ValidationResult>();
        }
    }
}
