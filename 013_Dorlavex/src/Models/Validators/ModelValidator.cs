/*
 * Validates a single object: data-annotation attributes on its properties are checked first, then
 * the subclass's own rules from ValidateModel, and the union of both decides validity. Validate
 * throws ValidationException when anything fails, and TryValidate swallows every exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Dorlavex.Models.Validators
{
    public abstract class ModelValidator<ModelType> : Validator where ModelType : class
    {
        public ModelType Model { get; private set; }

        public ModelValidator(ModelType model)
        {
            if (model == null)
            {
                throw new ArgumentNullException();
            }
            this.Model = model;
        }

        protected abstract HashSet<ValidationResult> ValidateModel();

        public override void Validate()
        {
            if (this.Validated)
            {
                if (!this.IsValid().Value)
                {
                    throw new ValidationException(this);
                }
            }
            this.ValidationResults.UnionWith(ValidateProperties());
            this.ValidationResults.UnionWith(ValidateModel());
            this.Validated = true;
            if (!this.IsValid().Value)
            {
                throw new ValidationException(this);
            }
        }

        /// <summary>
        /// The bare catch hides any exception, not only ValidationException, so callers learn of
        /// failures from ValidationResults and IsValid.
        /// </summary>
        public override void TryValidate()
        {
            try
            {
                this.Validate();
            }
            catch { }
        }

        private HashSet<ValidationResult> ValidateProperties()
        {
            var validationContext = new ValidationContext(Model);
            var validationResults = new HashSet<ValidationResult>();
            // Passing true checks every validation attribute on each property, not only Required
            // ones. Failures are collected into the set, not thrown.
            System.ComponentModel.DataAnnotations.Validator.TryValidateObject(Model, validationContext, validationResults, true);
            return validationResults;
        }
    }
}
