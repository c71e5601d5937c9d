/*
 * Represents one deal as a log entry of fifty string fields covering names, dates, people, stage
 * history, amounts and associations. The nested structure is handed in whole or built by the
 * named-argument constructor and kept in LogStructure. GetLogType and GetSource return static
 * values, and PayloadToString hands the structure to MetricsLogger.PayloadToString. No value is
 * converted or validated, so numeric and date fields travel as text.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class HubspotDeals : INoOrganisationEventLog
    {
        /// <summary>
        /// Every field is a string, so Amount and DealWinProbability carry no number type. No
        /// currency conversion happens; PhoCurrency is kept as a separate string beside Amount.
        /// </summary>
        public class HubspotDealsStructure : ILogStructure
        {
            public string DealId { get; set; }
            public string CreatedAt { get; set; }
            public string UpdatedAt { get; set; }
            public string Archived { get; set; }
            /// <summary>
            /// CreateDate sits beside CreatedAt, and HsLastmodifieddate beside UpdatedAt. Each is
            /// stored on its own, so the two in a pair may differ or one may be null.
            /// </summary>
            public string CreateDate { get; set; }
            public string CloseDate { get; set; }
            public string DealName { get; set; }
            public string Description { get; set; }
            public string PhoDealSource { get; set; }
            public string PhoBusinessDevelopment { get; set; }
            public string PhoSalesExecutive { get; set; }
            public string PhoSalesAdmin { get; set; }
            public string PhoSolutionConsultant { get; set; }
            public string CompetitorsInvolved { get; set; }
            public string PhoUserGroup { get; set; }
            public string PhoServiceType { get; set; }
            public string PhoCurrency { get; set; }
            public string NotesLastUpdated { get; set; }
            public string HsLastmodifieddate { get; set; }
            public string PhoPartner { get; set; }
            public string ClosedWonReason { get; set; }
            public string ClosedLostReasoneExplanation { get; set; }
            public string Region { get; set; }
            public string Division { get; set; }
            public string EpicorSalesperson { get; set; }
            public string Publisher { get; set; }
            public string Product { get; set; }
            public string HsObjectId { get; set; }
            public string Pipeline { get; set; }
            public string DealStage { get; set; }
            public string Amount { get; set; }
            /// <summary>
            /// The DealStageBecome fields are separate strings, one per stage. Nothing orders them
            /// or requires earlier stages to be filled, so any subset may be null.
            /// </summary>
            public string DealStageBecomeDiscoveryDate { get; set; }
            public string DealStageBecomeDemonstrationDate { get; set; }
            public string DealStageBecomeProposalDate { get; set; }
            public string DealStageBecomeVerballyCommittedDate { get; set; }
            public string DealStageBecomeClosedWonDate { get; set; }
            public string DealStageBecomeClosedLostDate { get; set; }
            public string CampaignTrigger { get; set; }
            public string HubspotOwnerId { get; set; }
            public string NextStepDate { get; set; }
            public string NextStep { get; set; }
            public string ReferralSource { get; set; }
            public string DealWinProbability { get; set; }
            public string PhoResearcher { get; set; }
            public string PhoPam { get; set; }
            public string PhoBuyingGroup { get; set; }
            public string ClosedLostReason { get; set; }
            /// <summary>
            /// The associated company and contact ids are single strings copied as given; nothing
            /// looks them up or checks them against other records.
            /// </summary>
            public string AssociatedCompanyId { get; set; }
            public string AssociatedContactId { get; set; }
            public string DealStageBecomeSaoDate { get; set; }
        }

        /// <summary>
        /// Reads the static LogType on every call, so all instances share one answer.
        /// </summary>
        public TypeEnum GetLogType()
        {
            return LogType;
        }

        public string GetSource()
        {
            return Source;
        }
        
        /// <summary>
        /// Writable statics, initialised with the type and shared across instances; assigning
        /// either one changes what every instance reports.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.HUBSPOT_DEALS;
        public static string Source = "HubSpot";
        
        /// <summary>
        /// Stores the caller's structure itself, so fields the caller edits later show up in the
        /// payload. Null is accepted without a check.
        /// </summary>
        public HubspotDeals(HubspotDeals.HubspotDealsStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Fifty optional string parameters, each defaulting to null. With that many, positional
        /// calls are fragile: leaving out the eighth argument, description, puts the intended
        /// phoDealSource value into Description and moves every later value one field earlier.
        /// Named arguments keep each value on its field.
        /// </summary>
        public HubspotDeals(string  dealId = null, string createdAt = null, string updatedAt = null, string archived = null, string createDate = null, string closeDate = null, string dealName = null, string description = null, string phoDealSource = null, string phoBusinessDevelopment = null, string phoSalesExecutive = null, string phoSalesAdmin = null, string phoSolutionConsultant = null, string competitorsInvolved = null, string phoUserGroup = null, string phoServiceType = null, string phoCurrency = null, string notesLastUpdated = null, string hsLastmodifieddate = null, string phoPartner = null, string closedWonReason = null, string closedLostReasoneExplanation = null, string region = null, string division = null, string epicorSalesperson = null, string publisher = null, string product = null, string hsObjectId = null, string pipeline = null, string dealStage = null, string amount = null, string dealStageBecomeDiscoveryDate = null, string dealStageBecomeDemonstrationDate = null, string dealStageBecomeProposalDate = null, string dealStageBecomeVerballyCommittedDate = null, string dealStageBecomeClosedWonDate = null, string dealStageBecomeClosedLostDate = null, string campaignTrigger = null, string hubspotOwnerId = null, string nextStepDate = null, string nextStep = null, string referralSource = null, string dealWinProbability = null, string phoResearcher = null, string phoPam = null, string phoBuyingGroup = null, string closedLostReason = null, string associatedCompanyId = null, string associatedContactId = null, string dealStageBecomeSaoDate = null)
        {
            // Maps each argument onto its namesake property. A field added to the structure needs
            // a matching parameter here, or it can only be set through the other constructor.
            LogStructure = new HubspotDealsStructure { DealId = dealId,CreatedAt = createdAt,UpdatedAt = updatedAt,Archived = archived,CreateDate = createDate,CloseDate = closeDate,DealName = dealName,Description = description,PhoDealSource = phoDealSource,PhoBusinessDevelopment = phoBusinessDevelopment,PhoSalesExecutive = phoSalesExecutive,PhoSalesAdmin = phoSalesAdmin,PhoSolutionConsultant = phoSolutionConsultant,CompetitorsInvolved = competitorsInvolved,PhoUserGroup = phoUserGroup,PhoServiceType = phoServiceType,PhoCurrency = phoCurrency,NotesLastUpdated = notesLastUpdated,HsLastmodifieddate = hsLastmodifieddate,PhoPartner = phoPartner,ClosedWonReason = closedWonReason,ClosedLostReasoneExplanation = closedLostReasoneExplanation,Region = region,Division = division,EpicorSalesperson = epicorSalesperson,Publisher = publisher,Product = product,HsObjectId = hsObjectId,Pipeline = pipeline,DealStage = dealStage,Amount = amount,DealStageBecomeDiscoveryDate = dealStageBecomeDiscoveryDate,DealStageBecomeDemonstrationDate = dealStageBecomeDemonstrationDate,DealStageBecomeProposalDate = dealStageBecomeProposalDate,DealStageBecomeVerballyCommittedDate = dealStageBecomeVerballyCommittedDate,DealStageBecomeClosedWonDate = dealStageBecomeClosedWonDate,DealStageBecomeClosedLostDate = dealStageBecomeClosedLostDate,CampaignTrigger = campaignTrigger,HubspotOwnerId = hubspotOwnerId,NextStepDate = nextStepDate,NextStep = nextStep,ReferralSource = referralSource,DealWinProbability = dealWinProbability,PhoResearcher = phoResearcher,PhoPam = phoPam,PhoBuyingGroup = phoBuyingGroup,ClosedLostReason = closedLostReason,AssociatedCompanyId = associatedCompanyId,AssociatedContactId = associatedContactId,DealStageBecomeSaoDate = dealStageBecomeSaoDate};
        }
        
        /// <summary>
        /// Get-only and typed as the interface; reaching the deal fields needs a cast to
        /// HubspotDealsStructure.
        /// </summary>
        public ILogStructure LogStructure { get; }

        public string PayloadToString()
        {
            // The text format is decided by MetricsLogger.PayloadToString; this method only passes
            // the structure on.
            return MetricsLogger.PayloadToString(LogStructure);
        }

    }
}
