/*
 * Represents one deal pipeline entry as a log record of fourteen strings. It is built from a
 * caller's structure or from named arguments, and PayloadToString leaves the text form to
 * MetricsLogger.PayloadToString.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class HubspotDealPipeline : INoOrganisationEventLog
    {
        /// <summary>
        /// Pipeline fields and Stage fields share one flat structure, so an instance pairs a
        /// pipeline with a single stage's label, order, id, probability and timestamps. Every
        /// value, StageProbability included, is a string.
        /// </summary>
        public class HubspotDealPipelineStructure : ILogStructure
        {
            public string Label { get; set; }
            public string DisplayOrder { get; set; }
            public string DealPipelineId { get; set; }
            public string CreatedAt { get; set; }
            public string UpdatedAt { get; set; }
            public string IsArchived { get; set; }
            public string StageLabel { get; set; }
            public string StageDisplayOrder { get; set; }
            public string StageId { get; set; }
            public string StageIsClosed { get; set; }
            public string StageProbability { get; set; }
            public string StageCreatedAt { get; set; }
            public string StageUpdatedAt { get; set; }
            public string IsStageArchived { get; set; }
        }

        /// <summary>
        /// Reports the static LogType, the same for every instance.
        /// </summary>
        public TypeEnum GetLogType()
        {
            return LogType;
        }

        public string GetSource()
        {
            return Source;
        }
        
        public static TypeEnum LogType = TypeEnum.HUBSPOT_DEAL_PIPELINE;
        public static string Source = "HubSpot";
        
        /// <summary>
        /// Keeps the passed object by reference, so later edits to it reach the payload.
        /// </summary>
        public HubspotDealPipeline(HubspotDealPipeline.HubspotDealPipelineStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Parameters are optional, null by default and in the same order as the structure's
        /// properties. Naming them stops a shifted positional call from silently putting values in
        /// the wrong fields.
        /// </summary>
        public HubspotDealPipeline(string  label = null, string displayOrder = null, string dealPipelineId = null, string createdAt = null, string updatedAt = null, string isArchived = null, string stageLabel = null, string stageDisplayOrder = null, string stageId = null, string stageIsClosed = null, string stageProbability = null, string stageCreatedAt = null, string stageUpdatedAt = null, string isStageArchived = null)
        {
            LogStructure = new HubspotDealPipelineStructure { Label = label,DisplayOrder = displayOrder,DealPipelineId = dealPipelineId,CreatedAt = createdAt,UpdatedAt = updatedAt,IsArchived = isArchived,StageLabel = stageLabel,StageDisplayOrder = stageDisplayOrder,StageId = stageId,StageIsClosed = stageIsClosed,StageProbability = stageProbability,StageCreatedAt = stageCreatedAt,StageUpdatedAt = stageUpdatedAt,IsStageArchived = isStageArchived};
        }
        
        public ILogStructure LogStructure { get; }

        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }

    }
}
