using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dorlavex.FS.Entities;
using Dorlavex.FS.Mapping;
using Dorlavex.FS.Models;
using Dorlavex.FS.Validation;
using Shared;
using Shared.Exceptions;
using Shared.Logging.Instrumentation;

namespace Dorlavex.FS
{
    /// <summary>
    /// Has no authorisation step. Unlike the other services, it calls SaveChanges directly instead
    /// of going through a unit-of-work decorator.
    /// </summary>
    public class RetainedEarningsMappingService : IRetainedEarningsMappingService
    {
        private readonly IFSEntities _fsEntities;

        public RetainedEarningsMappingService(IFSEntities fsEntities)
        {
            _fsEntities = fsEntities;
        }

        private static void Validate(IRetainedEarnings retainedEarnings)
        {
            // Validates against an empty list of other mappings, so only the mapping's own content
            // is checked.
            var validator = new RetainedEarningsValidator(new List<IRetainedEarnings>());
            var messages = validator.ValidateAndReturnMessages(retainedEarnings);

            if (messages.Any())
            {
                // Throws before anything is saved, so an invalid mapping leaves stored data
                // unchanged.
                throw new NotValidException(new Shared.Validation.Report(null, null, messages));
            }
        }

        private void UpsertRetainedEarnings(int databaseId, IRetainedEarnings retainedEarnings)
        {
            // There is at most one retained-earnings record per database. SingleOrDefault throws
            // if more than one exists.
            var existing = _fsEntities.RetainedEarnings
                .Include(re => re.Mappings)
                .SingleOrDefault(er => er.DatabaseID == databaseId);

            if (existing == null)
            {
                var efRetainedEarnings = Mapper.Instance.Map<EFRetainedEarning>(retainedEarnings);
                _fsEntities.RetainedEarnings.Add(efRetainedEarnings);
            }
            else
            {
                // Old mapping rows are removed before the new ones are attached. This replaces the
                // whole set rather than merging it, so mappings left out of the input are deleted.
                _fsEntities.RetainedEarningMappings.RemoveRange(_fsEntities.RetainedEarningMappings
                    .Where(rem => rem.RetainedEarningID == existing.ID));

                var newEfRetainedEarnings = Mapper.Instance.Map<EFRetainedEarning>(retainedEarnings);

                // The existing record and its ID are kept; only its dimension and mappings change.
                existing.Dimension = newEfRetainedEarnings.Dimension;
                existing.Mappings = newEfRetainedEarnings.Mappings;
            }

            _fsEntities.SaveChanges();
        }

        /// <summary>
        /// The steps run in order: validate, save, then record the metric. A failed validation or
        /// save records no metric.
        /// </summary>
        public void SetRetainedEarningsMapping(int databaseId, IRetainedEarnings retainedEarnings, string subdomain = null)
        {
            Validate(retainedEarnings);
            UpsertRetainedEarnings(databaseId, retainedEarnings);
            RecordRetainedEarningsMappingMetric(retainedEarnings, subdomain);
        }

        public IRetainedEarnings GetRetainedEarningsMapping(int databaseId, string legacyRetainedEarningsCode = null)
        {
            var efRetainedEarnings = _fsEntities.RetainedEarnings
                .Include(re => re.Mappings)
                .SingleOrDefault(er => er.DatabaseID == databaseId);

            // When no mapping has been stored, a default is built and returned; nothing is saved.
            if (efRetainedEarnings == null)
            {
                return DefaultRetainedEarnings(databaseId, legacyRetainedEarningsCode);

            }

            var retainedEarnings = Mapper.Instance.Map<RetainedEarnings>(efRetainedEarnings);

            // Stored mappings are also passed through EnsureDefaultMapping before they are
            // returned.
            return RetainedEarnings.EnsureDefaultMapping(retainedEarnings);
        }

        /// <summary>
        /// Old Retained Earnings UI did not have a mapping and defaulted to 'Retained Earnings' account code.
        /// This client will use 'Retained Earnings' if a legacy Retained Earnings label has not been specified.
        /// 
        /// Note on logged-in users who have not set a Retained Earnings mapping before:
        /// GET Retained Earning mapping will always return this default mapping if the Retained Earning
        /// hasn't been set yet. This is important to keep the new Retained Earnings UI mappings showing the
        /// correct default even after we remove the legacy Retained Earnings label configuration. Otherwise,
        /// users who have not used the old UI before would see the 'Retained Earnings' account mapping
        /// show up as blank after Retained Earnings UI release, while the statements still use the correct
        /// default mapping.
        /// </summary>
        private static RetainedEarnings DefaultRetainedEarnings(int databaseId, string legacyRetainedEarningsCode)
        {
            return new RetainedEarnings()
            {
                DatabaseId = databaseId,
                Mappings = new[]
                {
                    new RetainedEarningsMapping()
                    {
                        // "Retained Earnings" is the default code used for existing tenants that do not have a RetainedEarnings mapping set up.
                        AccountCode = string.IsNullOrWhiteSpace(legacyRetainedEarningsCode) ? "Retained Earnings" : legacyRetainedEarningsCode
                    }
                },
            };
        }

        private static void RecordRetainedEarningsMappingMetric(IRetainedEarnings retainedEarnings, string subdomain)
        {
            var organisationTag = new KeyValuePair<string, object>(FSMetrics.OrganisationSubdomainKey, subdomain);
            // Records how many mappings were saved, tagged by metric type and by subdomain. The
            // subdomain may be null.
            FSMetrics.RetainedEarningsMappingsHistogram.Record(retainedEarnings.Mappings.Count(), s_retainedEarningsMetricTag, organisationTag);
        }

        private static readonly KeyValuePair<string, object> s_retainedEarningsMetricTag = new KeyValuePair<string, object>(FSMetrics.MetricTypeKey, FSMetrics.MetricTypeRetainedEarningsMappingCount);
    }
}
