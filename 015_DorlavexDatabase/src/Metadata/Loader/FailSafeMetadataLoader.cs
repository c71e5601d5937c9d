/*
 * Runs a loader function and hands its result, together with the target object, to a success
 * action. If either step throws any exception, the optional failure action receives the target
 * instead and the exception is swallowed. Changes the success action made before throwing stay
 * unless the failure action overwrites them.
 */
using System;

namespace Dorlavex.Database.Metadata.Loader
{
    class FailSafeMetadataLoader<MetadataType, ResultType>
    {
        private MetadataType DatabaseMetadata { get; }
        private Func<ResultType> MetadataInformationLoader { get; }
        private Action<MetadataType, ResultType> OnSuccessfulRetrieval { get; }
        private Action<MetadataType> OnFailedRetrieval { get; }

        public FailSafeMetadataLoader(MetadataType databaseMetadata, Func<ResultType> informationLoader, Action<MetadataType, ResultType> onSuccessfulRetrieval, Action<MetadataType> onFailedRetrieval = null)
        {
            DatabaseMetadata = databaseMetadata;
            MetadataInformationLoader = informationLoader;
            OnSuccessfulRetrieval = onSuccessfulRetrieval;
            OnFailedRetrieval = onFailedRetrieval;
        }

        public void TryLoadMetadataInformation()
        {
            try
            {
                var results = MetadataInformationLoader.Invoke();
                OnSuccessfulRetrieval.Invoke(DatabaseMetadata, results);
            }
            catch (Exception)
            {
                OnFailedRetrieval?.Invoke(DatabaseMetadata);
            }
        }
    }
}
