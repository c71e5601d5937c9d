/*
 * Validates a period type. Its name must be unique among stored custom period types, its moments
 * are validated by an attached collection validator when requested, and a linked sync item must
 * exist and have the column shape a custom period import needs. Only the name and sync item checks
 * add results here; moment failures reach IsValid through the attached validator.
 */
using Dorlavex.Models.Master;
using Dorlavex.Models.Sync;
using Dorlavex.Models.WebApi;
using Dorlavex.MultiLingual.LanguageResources;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlClient;
using System.Linq;

namespace Dorlavex.Models.Validators
{
    public class PeriodTypeValidator : WebApiModelValidator<Models.WebApi.PeriodType>
    {
        private DorlavexMaster MasterContext { get; set; }
        private DorlavexSync SyncContext { get; set; }
        private bool IncludeMoments { get; set; }

        /// <summary>
        /// includeMoments defaults to true, and passing false skips the moment checks entirely.
        /// </summary>
        public PeriodTypeValidator(PeriodType periodType, DorlavexMaster master, DorlavexSync sync, bool includeMoments = true) : base(periodType, Language.PeriodTypes)
        {
            this.MasterContext = master;
            this.SyncContext = sync;
            this.IncludeMoments = includeMoments;
        }

        protected override HashSet<ValidationResult> ValidateModel()
        {
            var validationResults = new HashSet<ValidationResult>();
            validationResults.Add(ValidateNameMustBeUnique());
            if (IncludeMoments && Model.Moments != null)
            {
                ValidateMoments();
            }
            // The sync item is checked only when both its name and its source name are set.
            if (Model.SyncItemName != null && Model.SyncSourceName != null)
            {
                validationResults.UnionWith(ValidateAttachedSyncItem());
            }
            validationResults.Remove(null);
            return validationResults;
        }

        private HashSet<ValidationResult> ValidateAttachedSyncItem()
        {
            var propPath = new List<string> { nameof(Model.SyncItemName) };
            // The null-conditional yields null when no source has that name, so a missing source
            // and a missing item give the same message.
            Models.Sync.Item item = SyncContext.Sources.SingleOrDefault(s => s.Name == Model.SyncSourceName)?.Items.SingleOrDefault(i => i.Name == Model.SyncItemName);
            var validationResults = new HashSet<ValidationResult>();
            if (item == null)
            {
                validationResults.Add(new ValidationResult(Language.TheSyncItemDoesNotExist));
                return validationResults;
            }
            // The connection is disposed when the check ends. The validator reports a query
            // failure as one of its results.
            using (var SyncDbConnection = new SqlConnection(SyncContext.Database.Connection.ConnectionString))
            {
                var validator = new CustomPeriodSyncItemValidator(item, SyncDbConnection);
                validator.TryValidate();
                foreach (var r in validator.ValidationResults)
                {
                    // Each message is re-created with the SyncItemName member, so the errors
                    // attach to that field of the period type.
                    validationResults.Add(new ValidationResult(r.ErrorMessage, propPath));
                }
            }
            return validationResults;
        }

        private void ValidateMoments()
        {
            var momentsValidator = new MomentsCollectionValidator(Model, MasterContext);
            momentsValidator.TryValidate();
            this.AttachedValidators.Add(momentsValidator);
        }

        private ValidationResult ValidateNameMustBeUnique()
        {
            //// only checking period types as the others are enums
            if (MasterContext.CustomPeriodTypes.Any(p => Model.ID != p.ID && p.Name.ToLower() == Model.Name.ToLower()))
            {
                return new ValidationResult(Language.NameMustBeUnique, new List<string> { nameof(Model.Name) });
            }
            return null;
        }
    }
}
