/*
 * Base for validators of a whole collection. A subclass checks collection-wide rules in
 * ValidateCollection and validates each item in ValidateModels, attaching per-item validators
 * whose outcomes IsValid also counts. Validation runs once, and later calls reuse the stored
 * outcome.
 */
using Dorlavex.Models.WebApi;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Dorlavex.Models.Validators
{
    public abstract class ModelCollectionValidator<CollectionType> : Validator where CollectionType : IEnumerable<WebApiObject>
    {
        public CollectionType Collection { get; private set; }
        public string CollectionName { get; private set; }

        public ModelCollectionValidator(CollectionType collection, string collectionName)
        {
            // A null collection throws ArgumentNullException with no parameter name, while
            // collectionName may be null.
            if (collection == null)
            {
                throw new ArgumentNullException();
            }
            this.Collection = collection;
            this.CollectionName = collectionName;
        }

        public override void Validate() => this.Validate(true);
        public override void TryValidate() => this.Validate(false);

        private void Validate(bool throwIfInvalid)
        {
            // Once validated, results are not recomputed: Validate rethrows for an invalid
            // outcome, and TryValidate returns silently.
            if (this.Validated)
            {
                if (!this.IsValid().Value && throwIfInvalid)
                {
                    throw new ValidationException(this);
                }
                else
                {
                    return;
                }
            }
            // Collection rules run before the per-item validators are attached.
            this.ValidateCollection();
            this.ValidateModels();
            Validated = true;
            if (!this.IsValid().Value && throwIfInvalid)
            {
                throw new ValidationException(this);
            }
        }

        protected abstract void ValidateCollection();
        protected abstract void ValidateModels();

        public override ValidationReport GetSerializableValidationReport()
        {
            // Returns null both before validation and when everything passed, so only a failing
            // collection produces a report. The model reports keep only those attached reports
            // that are ModelReport instances.
            if (!this.IsValid().HasValue || this.IsValid().Value) { return null; }
            var messages = new HashSet<string>(this.ValidationResults.Select(r => r.ErrorMessage).ToList());
            return new CollectionReport
            {
                CollectionName = this.CollectionName,
                Messages = messages,
                ModelReports = this.GetAttachedValidatorsReports<ModelReport>()
            };
        }
    }
}
