/*
 * Wraps one billing record, held entirely as strings, in a log event whose type and source come
 * from two static fields shared by every instance. A record arrives by one of two routes. A caller
 * can hand over an already filled AWSBillingStructure. Or it can call the long constructor with
 * named optional arguments, which are copied one for one into a fresh structure, with any argument
 * left out staying null. The structure sits behind the get-only LogStructure property, and
 * PayloadToString turns it into text by passing it to MetricsLogger. Nothing is parsed, checked or
 * computed along the way, so the strings reach MetricsLogger exactly as the caller supplied them.
 */
using Newtonsoft.Json;

namespace Dorlavex.InternalAnalytics.Logs
{
    /// <summary>
    /// Each instance holds one piece of state, the structure reference fixed at construction. Log
    /// type and source live at class level, so two instances built from quite different records
    /// still report the same type and the same source.
    /// </summary>
    public class AWSBilling : INoOrganisationEventLog
    {
        /// <summary>
        /// Public, static and assignable, so an assignment anywhere changes what GetLogType returns
        /// for every existing and future instance at once. The value is read at call time; no
        /// instance captures its own copy when it is built.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.AWS_BILLING;
        /// <summary>
        /// Shared the same way as LogType. GetSource returns whatever this field holds at the
        /// moment of the call, identically for all instances, regardless of what record each one
        /// carries.
        /// </summary>
        public static string Source = "AWS";

        /// <summary>
        /// The expression body reads the static field on every call, so the result follows any
        /// later assignment to LogType rather than keeping the value that held when the instance
        /// was created.
        /// </summary>
        public TypeEnum GetLogType() => LogType;
        /// <summary>
        /// Reads Source afresh at each call; nothing stored on the instance plays any part in the
        /// result.
        /// </summary>
        public string GetSource() => Source;

        /// <summary>
        /// Stores the given reference as is, without copying the structure. A caller that keeps the
        /// object and later sets one of its properties changes what PayloadToString reports for
        /// this log. There is no null check: passing null leaves LogStructure null, and that null
        /// is what later reaches MetricsLogger. A single string argument cannot bind here, because
        /// string does not convert to AWSBillingStructure, so new AWSBilling("x") goes to the long
        /// constructor and sets only IdentityLineItemId.
        /// </summary>
        public AWSBilling(AWSBillingStructure properties)
        {
            // The only assignment on this path. Because the property is get-only, the reference
            // cannot be replaced once the constructor returns, although the object it points to
            // remains mutable.
            LogStructure = properties;
        }

        /// <summary>
        /// Every parameter is an optional string defaulting to null, so callers normally pass named
        /// arguments for just the columns they have. For example, new AWSBilling(billInvoiceId:
        /// "INV1", lineItemUnblendedCost: "0.25") yields a structure with those two properties set
        /// and every other property null. With no arguments at all this constructor is chosen,
        /// because the other one needs its single parameter, and it gives an all-null structure.
        /// Positional calls follow the declared order, where costCategoryNextGenCosts comes last,
        /// after the resource tags.
        /// </summary>
        public AWSBilling(
            string identityLineItemId = null,
            string identityTimeInterval = null,
            string billInvoiceId = null,
            string billBillingEntity = null,
            string billBillType = null,
            string billPayerAccountId = null,
            string billBillingPeriodStartDate = null,
            string billBillingPeriodEndDate = null,
            string costCategoryDevelopmentCosts = null,
            string costCategoryBrironixCosts = null,
            string costCategoryInternalOperationCosts = null,
            string costCategoryDorlavexCloud = null,
            string costCategoryRegionalDivisions = null,
            string costCategoryServiceCosts = null,
            string lineItemUsageAccountId = null,
            string lineItemLineItemType = null,
            string lineItemUsageStartDate = null,
            string lineItemUsageEndDate = null,
            string lineItemProductCode = null,
            string lineItemUsageType = null,
            string lineItemOperation = null,
            string lineItemAvailabilityZone = null,
            string lineItemResourceId = null,
            string lineItemUsageAmount = null,
            string lineItemNormalizationFactor = null,
            string lineItemNormalizedUsageAmount = null,
            string lineItemCurrencyCode = null,
            string lineItemUnblendedRate = null,
            string lineItemUnblendedCost = null,
            string lineItemBlendedRate = null,
            string lineItemBlendedCost = null,
            string lineItemLineItemDescription = null,
            string lineItemTaxType = null,
            string lineItemNetUnblendedRate = null,
            string lineItemNetUnblendedCost = null,
            string lineItemLegalEntity = null,
            string productProductName = null,
            string productPurchaseOption = null,
            string productAlarmType = null,
            string productAttachmentType = null,
            string productAvailability = null,
            string productAvailabilityZone = null,
            string productBundle = null,
            string productBundleDescription = null,
            string productBundleGroup = null,
            string productCacheEngine = null,
            string productCacheType = null,
            string productCapacitystatus = null,
            string productCategory = null,
            string productCiType = null,
            string productClassicnetworkingsupport = null,
            string productClockSpeed = null,
            string productContentType = null,
            string productComment = null,
            string productCputype = null,
            string productCurrentGeneration = null,
            string productData = null,
            string productDatabaseEdition = null,
            string productDatabaseEngine = null,
            string productDedicatedEbsThroughput = null,
            string productDeploymentOption = null,
            string productDescription = null,
            string productDirectorySize = null,
            string productDirectoryType = null,
            string productDirectoryTypeDescription = null,
            string productDurability = null,
            string productEcu = null,
            string productEndpoint = null,
            string productEndpointType = null,
            string productEngine = null,
            string productEngineCode = null,
            string productEnhancedNetworkingSupported = null,
            string productEquivalentondemandsku = null,
            string productEventType = null,
            string productFeeCode = null,
            string productFeeDescription = null,
            string productFileSystemType = null,
            string productFreeTrial = null,
            string productFromLocation = null,
            string productFromLocationType = null,
            string productFromRegionCode = null,
            string productGroup = null,
            string productGroupDescription = null,
            string productInstance = null,
            string productInstanceFamily = null,
            string productInstanceType = null,
            string productInstanceTypeFamily = null,
            string productIntelAvx2Available = null,
            string productIntelAvxAvailable = null,
            string productIntelTurboAvailable = null,
            string productLicense = null,
            string productLicenseModel = null,
            string productLocation = null,
            string productLocationType = null,
            string productLogsDestination = null,
            string productMarketoption = null,
            string productMaxIopsBurstPerformance = null,
            string productMaxIopsvolume = null,
            string productMaxThroughputvolume = null,
            string productMaxVolumeSize = null,
            string productMaximumExtendedStorage = null,
            string productMaximumStorageVolume = null,
            string productMemory = null,
            string productMemorytype = null,
            string productMessageDeliveryFrequency = null,
            string productMessageDeliveryOrder = null,
            string productMinVolumeSize = null,
            string productMinimumStorageVolume = null,
            string productNetworkPerformance = null,
            string productNormalizationSizeFactor = null,
            string productOperatingSystem = null,
            string productOperation = null,
            string productOrigin = null,
            string productParameterType = null,
            string productPhysicalProcessor = null,
            string productPlatopricingtype = null,
            string productPlatoprotocoltype = null,
            string productPlatostoragetype = null,
            string productPlatotrafficdirection = null,
            string productPlatousagetype = null,
            string productPlatovolumetype = null,
            string productPreInstalledSw = null,
            string productProcessorArchitecture = null,
            string productProcessorFeatures = null,
            string productProductFamily = null,
            string productProvisioned = null,
            string productPurchaseterm = null,
            string productQueueType = null,
            string productRecipient = null,
            string productRegion = null,
            string productRegionCode = null,
            string productRequestDescription = null,
            string productRequestType = null,
            string productResourceEndpoint = null,
            string productResourceType = null,
            string productRootvolume = null,
            string productRoutingTarget = null,
            string productRoutingType = null,
            string productRunningMode = null,
            string productServicecode = null,
            string productServicename = null,
            string productSku = null,
            string productSoftwareIncluded = null,
            string productSteps = null,
            string productStandardStorageRetentionIncluded = null,
            string productStorage = null,
            string productStorageClass = null,
            string productStorageMedia = null,
            string productStorageType = null,
            string productTenancy = null,
            string productThroughput = null,
            string productThroughputCapacity = null,
            string productToLocation = null,
            string productToLocationType = null,
            string productToRegionCode = null,
            string productTransferType = null,
            string productType = null,
            string productUsagetype = null,
            string productUservolume = null,
            string productVcpu = null,
            string productVersion = null,
            string productVolumeApiName = null,
            string productVolumeType = null,
            string productVpcnetworkingsupport = null,
            string pricingLeaseContractLength = null,
            string pricingOfferingClass = null,
            string pricingPurchaseOption = null,
            string pricingRateCode = null,
            string pricingRateId = null,
            string pricingCurrency = null,
            string pricingPublicOnDemandCost = null,
            string pricingPublicOnDemandRate = null,
            string pricingTerm = null,
            string pricingUnit = null,
            string reservationAmortizedUpfrontCostForUsage = null,
            string reservationAmortizedUpfrontFeeForBillingPeriod = null,
            string reservationEffectiveCost = null,
            string reservationEndTime = null,
            string reservationModificationStatus = null,
            string reservationNetAmortizedUpfrontCostForUsage = null,
            string reservationNetAmortizedUpfrontFeeForBillingPeriod = null,
            string reservationNetEffectiveCost = null,
            string reservationNetRecurringFeeForUsage = null,
            string reservationNetUnusedAmortizedUpfrontFeeForBillingPeriod = null,
            string reservationNetUnusedRecurringFee = null,
            string reservationNetUpfrontValue = null,
            string reservationNormalizedUnitsPerReservation = null,
            string reservationNumberOfReservations = null,
            string reservationRecurringFeeForUsage = null,
            string reservationStartTime = null,
            string reservationSubscriptionId = null,
            string reservationTotalReservedNormalizedUnits = null,
            string reservationTotalReservedUnits = null,
            string reservationUnitsPerReservation = null,
            string reservationUnusedAmortizedUpfrontFeeForBillingPeriod = null,
            string reservationUnusedNormalizedUnitQuantity = null,
            string reservationUnusedQuantity = null,
            string reservationUnusedRecurringFee = null,
            string reservationUpfrontValue = null,
            string discountEdpDiscount = null,
            string discountTotalDiscount = null,
            string savingsPlanTotalCommitmentToDate = null,
            string savingsPlanSavingsPlanARN = null,
            string savingsPlanSavingsPlanRate = null,
            string savingsPlanUsedCommitment = null,
            string savingsPlanSavingsPlanEffectiveCost = null,
            string savingsPlanAmortizedUpfrontCommitmentForBillingPeriod = null,
            string savingsPlanRecurringCommitmentForBillingPeriod = null,
            string savingsPlanStartTime = null,
            string savingsPlanEndTime = null,
            string savingsPlanOfferingType = null,
            string savingsPlanPaymentOption = null,
            string savingsPlanPurchaseTerm = null,
            string savingsPlanRegion = null,
            string savingsPlanNetSavingsPlanEffectiveCost = null,
            string savingsPlanNetAmortizedUpfrontCommitmentForBillingPeriod = null,
            string savingsPlanNetRecurringCommitmentForBillingPeriod = null,
            string resourceTagsAwsCloudformationStackName = null,
            string resourceTagsAwsCreatedBy = null,
            string resourceTagsUserDBLicense = null,
            string resourceTagsUserDescription = null,
            string resourceTagsUserDeviceCategory = null,
            string resourceTagsUserDivision = null,
            string resourceTagsUserEnvironment = null,
            string resourceTagsUserName = null,
            string resourceTagsUserOS = null,
            string resourceTagsUserRole = null,
            string resourceTagsUserSubAccountGL = null,
            string resourceTagsUserSubAccountName = null,
            string costCategoryNextGenCosts = null
            )
        {
            // In this object initializer the implicit parameterless constructor runs first, then
            // each setter in listed order. Each parameter goes to the property with the same name
            // and a capital first letter, with no trimming, parsing or defaulting. An empty string
            // therefore stays empty rather than turning into null, and a cost such as "0.0123"
            // stays text. Adding a column takes three matching edits: a property, a parameter and
            // a line here. Leaving out this line still compiles, but the new property stays null
            // whatever the caller passes.
            LogStructure = new AWSBillingStructure {
                IdentityLineItemId = identityLineItemId,
                IdentityTimeInterval = identityTimeInterval,
                BillInvoiceId = billInvoiceId,
                BillBillingEntity = billBillingEntity,
                BillBillType = billBillType,
                BillPayerAccountId = billPayerAccountId,
                BillBillingPeriodStartDate = billBillingPeriodStartDate,
                BillBillingPeriodEndDate = billBillingPeriodEndDate,
                CostCategoryDevelopmentCosts = costCategoryDevelopmentCosts,
                CostCategoryBrironixCosts = costCategoryBrironixCosts,
                CostCategoryInternalOperationCosts = costCategoryInternalOperationCosts,
                CostCategoryDorlavexCloud = costCategoryDorlavexCloud,
                CostCategoryRegionalDivisions = costCategoryRegionalDivisions,
                CostCategoryServiceCosts = costCategoryServiceCosts,
                LineItemUsageAccountId = lineItemUsageAccountId,
                LineItemLineItemType = lineItemLineItemType,
                LineItemUsageStartDate = lineItemUsageStartDate,
                LineItemUsageEndDate = lineItemUsageEndDate,
                LineItemProductCode = lineItemProductCode,
                LineItemUsageType = lineItemUsageType,
                LineItemOperation = lineItemOperation,
                LineItemAvailabilityZone = lineItemAvailabilityZone,
                LineItemResourceId = lineItemResourceId,
                LineItemUsageAmount = lineItemUsageAmount,
                LineItemNormalizationFactor = lineItemNormalizationFactor,
                LineItemNormalizedUsageAmount = lineItemNormalizedUsageAmount,
                LineItemCurrencyCode = lineItemCurrencyCode,
                LineItemUnblendedRate = lineItemUnblendedRate,
                LineItemUnblendedCost = lineItemUnblendedCost,
                LineItemBlendedRate = lineItemBlendedRate,
                LineItemBlendedCost = lineItemBlendedCost,
                LineItemLineItemDescription = lineItemLineItemDescription,
                LineItemTaxType = lineItemTaxType,
                LineItemNetUnblendedRate = lineItemNetUnblendedRate,
                LineItemNetUnblendedCost = lineItemNetUnblendedCost,
                LineItemLegalEntity = lineItemLegalEntity,
                ProductProductName = productProductName,
                ProductPurchaseOption = productPurchaseOption,
                ProductAlarmType = productAlarmType,
                ProductAttachmentType = productAttachmentType,
                ProductAvailability = productAvailability,
                ProductAvailabilityZone = productAvailabilityZone,
                ProductBundle = productBundle,
                ProductBundleDescription = productBundleDescription,
                ProductBundleGroup = productBundleGroup,
                ProductCacheEngine = productCacheEngine,
                ProductCacheType = productCacheType,
                ProductCapacitystatus = productCapacitystatus,
                ProductCategory = productCategory,
                ProductCiType = productCiType,
                ProductClassicnetworkingsupport = productClassicnetworkingsupport,
                ProductClockSpeed = productClockSpeed,
                ProductContentType = productContentType,
                ProductComment = productComment,
                ProductCputype = productCputype,
                ProductCurrentGeneration = productCurrentGeneration,
                ProductData = productData,
                ProductDatabaseEdition = productDatabaseEdition,
                ProductDatabaseEngine = productDatabaseEngine,
                ProductDedicatedEbsThroughput = productDedicatedEbsThroughput,
                ProductDeploymentOption = productDeploymentOption,
                ProductDescription = productDescription,
                ProductDirectorySize = productDirectorySize,
                ProductDirectoryType = productDirectoryType,
                ProductDirectoryTypeDescription = productDirectoryTypeDescription,
                ProductDurability = productDurability,
                ProductEcu = productEcu,
                ProductEndpoint = productEndpoint,
                ProductEndpointType = productEndpointType,
                ProductEngine = productEngine,
                ProductEngineCode = productEngineCode,
                ProductEnhancedNetworkingSupported = productEnhancedNetworkingSupported,
                ProductEquivalentondemandsku = productEquivalentondemandsku,
                ProductEventType = productEventType,
                ProductFeeCode = productFeeCode,
                ProductFeeDescription = productFeeDescription,
                ProductFileSystemType = productFileSystemType,
                ProductFreeTrial = productFreeTrial,
                ProductFromLocation = productFromLocation,
                ProductFromLocationType = productFromLocationType,
                ProductFromRegionCode = productFromRegionCode,
                ProductGroup = productGroup,
                ProductGroupDescription = productGroupDescription,
                ProductInstance = productInstance,
                ProductInstanceFamily = productInstanceFamily,
                ProductInstanceType = productInstanceType,
                ProductInstanceTypeFamily = productInstanceTypeFamily,
                ProductIntelAvx2Available = productIntelAvx2Available,
                ProductIntelAvxAvailable = productIntelAvxAvailable,
                ProductIntelTurboAvailable = productIntelTurboAvailable,
                ProductLicense = productLicense,
                ProductLicenseModel = productLicenseModel,
                ProductLocation = productLocation,
                ProductLocationType = productLocationType,
                ProductLogsDestination = productLogsDestination,
                ProductMarketoption = productMarketoption,
                ProductMaxIopsBurstPerformance = productMaxIopsBurstPerformance,
                ProductMaxIopsvolume = productMaxIopsvolume,
                ProductMaxThroughputvolume = productMaxThroughputvolume,
                ProductMaxVolumeSize = productMaxVolumeSize,
                ProductMaximumExtendedStorage = productMaximumExtendedStorage,
                ProductMaximumStorageVolume = productMaximumStorageVolume,
                ProductMemory = productMemory,
                ProductMemorytype = productMemorytype,
                ProductMessageDeliveryFrequency = productMessageDeliveryFrequency,
                ProductMessageDeliveryOrder = productMessageDeliveryOrder,
                ProductMinVolumeSize = productMinVolumeSize,
                ProductMinimumStorageVolume = productMinimumStorageVolume,
                ProductNetworkPerformance = productNetworkPerformance,
                ProductNormalizationSizeFactor = productNormalizationSizeFactor,
                ProductOperatingSystem = productOperatingSystem,
                ProductOperation = productOperation,
                ProductOrigin = productOrigin,
                ProductParameterType = productParameterType,
                ProductPhysicalProcessor = productPhysicalProcessor,
                ProductPlatopricingtype = productPlatopricingtype,
                ProductPlatoprotocoltype = productPlatoprotocoltype,
                ProductPlatostoragetype = productPlatostoragetype,
                ProductPlatotrafficdirection = productPlatotrafficdirection,
                ProductPlatousagetype = productPlatousagetype,
                ProductPlatovolumetype = productPlatovolumetype,
                ProductPreInstalledSw = productPreInstalledSw,
                ProductProcessorArchitecture = productProcessorArchitecture,
                ProductProcessorFeatures = productProcessorFeatures,
                ProductProductFamily = productProductFamily,
                ProductProvisioned = productProvisioned,
                ProductPurchaseterm = productPurchaseterm,
                ProductQueueType = productQueueType,
                ProductRecipient = productRecipient,
                ProductRegion = productRegion,
                ProductRegionCode = productRegionCode,
                ProductRequestDescription = productRequestDescription,
                ProductRequestType = productRequestType,
                ProductResourceEndpoint = productResourceEndpoint,
                ProductResourceType = productResourceType,
                ProductRootvolume = productRootvolume,
                ProductRoutingTarget = productRoutingTarget,
                ProductRoutingType = productRoutingType,
                ProductRunningMode = productRunningMode,
                ProductServicecode = productServicecode,
                ProductServicename = productServicename,
                ProductSku = productSku,
                ProductSoftwareIncluded = productSoftwareIncluded,
                ProductSteps = productSteps,
                ProductStandardStorageRetentionIncluded = productStandardStorageRetentionIncluded,
                ProductStorage = productStorage,
                ProductStorageClass = productStorageClass,
                ProductStorageMedia = productStorageMedia,
                ProductStorageType = productStorageType,
                ProductTenancy = productTenancy,
                ProductThroughput = productThroughput,
                ProductThroughputCapacity = productThroughputCapacity,
                ProductToLocation = productToLocation,
                ProductToLocationType = productToLocationType,
                ProductToRegionCode = productToRegionCode,
                ProductTransferType = productTransferType,
                ProductType = productType,
                ProductUsagetype = productUsagetype,
                ProductUservolume = productUservolume,
                ProductVcpu = productVcpu,
                ProductVersion = productVersion,
                ProductVolumeApiName = productVolumeApiName,
                ProductVolumeType = productVolumeType,
                ProductVpcnetworkingsupport = productVpcnetworkingsupport,
                PricingLeaseContractLength = pricingLeaseContractLength,
                PricingOfferingClass = pricingOfferingClass,
                PricingPurchaseOption = pricingPurchaseOption,
                PricingRateCode = pricingRateCode,
                PricingRateId = pricingRateId,
                PricingCurrency = pricingCurrency,
                PricingPublicOnDemandCost = pricingPublicOnDemandCost,
                PricingPublicOnDemandRate = pricingPublicOnDemandRate,
                PricingTerm = pricingTerm,
                PricingUnit = pricingUnit,
                ReservationAmortizedUpfrontCostForUsage = reservationAmortizedUpfrontCostForUsage,
                ReservationAmortizedUpfrontFeeForBillingPeriod = reservationAmortizedUpfrontFeeForBillingPeriod,
                ReservationEffectiveCost = reservationEffectiveCost,
                ReservationEndTime = reservationEndTime,
                ReservationModificationStatus = reservationModificationStatus,
                ReservationNetAmortizedUpfrontCostForUsage = reservationNetAmortizedUpfrontCostForUsage,
                ReservationNetAmortizedUpfrontFeeForBillingPeriod = reservationNetAmortizedUpfrontFeeForBillingPeriod,
                ReservationNetEffectiveCost = reservationNetEffectiveCost,
                ReservationNetRecurringFeeForUsage = reservationNetRecurringFeeForUsage,
                ReservationNetUnusedAmortizedUpfrontFeeForBillingPeriod = reservationNetUnusedAmortizedUpfrontFeeForBillingPeriod,
                ReservationNetUnusedRecurringFee = reservationNetUnusedRecurringFee,
                ReservationNetUpfrontValue = reservationNetUpfrontValue,
                ReservationNormalizedUnitsPerReservation = reservationNormalizedUnitsPerReservation,
                ReservationNumberOfReservations = reservationNumberOfReservations,
                ReservationRecurringFeeForUsage = reservationRecurringFeeForUsage,
                ReservationStartTime = reservationStartTime,
                ReservationSubscriptionId = reservationSubscriptionId,
                ReservationTotalReservedNormalizedUnits = reservationTotalReservedNormalizedUnits,
                ReservationTotalReservedUnits = reservationTotalReservedUnits,
                ReservationUnitsPerReservation = reservationUnitsPerReservation,
                ReservationUnusedAmortizedUpfrontFeeForBillingPeriod = reservationUnusedAmortizedUpfrontFeeForBillingPeriod,
                ReservationUnusedNormalizedUnitQuantity = reservationUnusedNormalizedUnitQuantity,
                ReservationUnusedQuantity = reservationUnusedQuantity,
                ReservationUnusedRecurringFee = reservationUnusedRecurringFee,
                ReservationUpfrontValue = reservationUpfrontValue,
                DiscountEdpDiscount = discountEdpDiscount,
                DiscountTotalDiscount = discountTotalDiscount,
                SavingsPlanTotalCommitmentToDate = savingsPlanTotalCommitmentToDate,
                SavingsPlanSavingsPlanARN = savingsPlanSavingsPlanARN,
                SavingsPlanSavingsPlanRate = savingsPlanSavingsPlanRate,
                SavingsPlanUsedCommitment = savingsPlanUsedCommitment,
                SavingsPlanSavingsPlanEffectiveCost = savingsPlanSavingsPlanEffectiveCost,
                SavingsPlanAmortizedUpfrontCommitmentForBillingPeriod = savingsPlanAmortizedUpfrontCommitmentForBillingPeriod,
                SavingsPlanRecurringCommitmentForBillingPeriod = savingsPlanRecurringCommitmentForBillingPeriod,
                SavingsPlanStartTime = savingsPlanStartTime,
                SavingsPlanEndTime = savingsPlanEndTime,
                SavingsPlanOfferingType = savingsPlanOfferingType,
                SavingsPlanPaymentOption = savingsPlanPaymentOption,
                SavingsPlanPurchaseTerm = savingsPlanPurchaseTerm,
                SavingsPlanRegion = savingsPlanRegion,
                SavingsPlanNetSavingsPlanEffectiveCost = savingsPlanNetSavingsPlanEffectiveCost,
                SavingsPlanNetAmortizedUpfrontCommitmentForBillingPeriod = savingsPlanNetAmortizedUpfrontCommitmentForBillingPeriod,
                SavingsPlanNetRecurringCommitmentForBillingPeriod = savingsPlanNetRecurringCommitmentForBillingPeriod,
                ResourceTagsAwsCloudformationStackName = resourceTagsAwsCloudformationStackName,
                ResourceTagsAwsCreatedBy = resourceTagsAwsCreatedBy,
                ResourceTagsUserDBLicense = resourceTagsUserDBLicense,
                ResourceTagsUserDescription = resourceTagsUserDescription,
                ResourceTagsUserDeviceCategory = resourceTagsUserDeviceCategory,
                ResourceTagsUserDivision = resourceTagsUserDivision,
                ResourceTagsUserEnvironment = resourceTagsUserEnvironment,
                ResourceTagsUserName = resourceTagsUserName,
                ResourceTagsUserOS = resourceTagsUserOS,
                ResourceTagsUserRole = resourceTagsUserRole,
                ResourceTagsUserSubAccountGL = resourceTagsUserSubAccountGL,
                ResourceTagsUserSubAccountName = resourceTagsUserSubAccountName,
                CostCategoryNextGenCosts = costCategoryNextGenCosts
            };
        }

        /// <summary>
        /// Its static type is the interface, so reading a single billing field such as
        /// BillInvoiceId needs a cast to AWSBillingStructure. Both constructors only ever store an
        /// AWSBillingStructure, or null when null is passed to the first one, so the cast succeeds
        /// whenever the value is not null. The reference is fixed for the life of the instance.
        /// </summary>
        public ILogStructure LogStructure { get; }

        /// <summary>
        /// Builds the payload text from the structure alone. Neither LogType nor Source is handed
        /// to the serializer by this call, so it receives only the billing fields.
        /// </summary>
        public string PayloadToString()
        {
            // The output format, including how the many null properties appear in it, is decided
            // inside MetricsLogger.PayloadToString. This method adds nothing before or after that
            // call and returns its result unchanged. If the first constructor was given null, null
            // is what gets passed on.
            return MetricsLogger.PayloadToString(this.LogStructure);
        }

        /// <summary>
        /// A plain mutable bag of string properties, each null until set, with an implicit
        /// parameterless constructor. It can be filled with an object initializer and handed to the
        /// first constructor instead of using the long parameter list. It holds no logic, so every
        /// rule about its values rests with whoever fills it.
        /// </summary>
        public class AWSBillingStructure : ILogStructure
        {
            /// <summary>
            /// Identity group. The line-item id and the time interval are raw text; the interval is
            /// not split into a start and an end, and nothing checks that the id is present or
            /// unique.
            /// </summary>
            public string IdentityLineItemId { get; set; }
            public string IdentityTimeInterval { get; set; }
            /// <summary>
            /// Bill group. The billing-period start and end are strings, so sorting or comparing
            /// them works character by character, not by time, and nothing checks that the start
            /// comes before the end.
            /// </summary>
            public string BillInvoiceId { get; set; }
            public string BillBillingEntity { get; set; }
            public string BillBillType { get; set; }
            /// <summary>
            /// BillPayerAccountId is separate from LineItemUsageAccountId further down. Each is
            /// filled only from its own parameter, so a record can carry one without the other.
            /// </summary>
            public string BillPayerAccountId { get; set; }
            public string BillBillingPeriodStartDate { get; set; }
            public string BillBillingPeriodEndDate { get; set; }
            /// <summary>
            /// Cost-category group; the names are used as they stand. One more cost-category
            /// property, CostCategoryNextGenCosts, is declared at the very end of the class, away
            /// from these six, so a change to the whole group has to reach that one too.
            /// </summary>
            public string CostCategoryDevelopmentCosts { get; set; }
            public string CostCategoryBrironixCosts { get; set; }
            public string CostCategoryInternalOperationCosts { get; set; }
            public string CostCategoryDorlavexCloud { get; set; }
            public string CostCategoryRegionalDivisions { get; set; }
            public string CostCategoryServiceCosts { get; set; }
            /// <summary>
            /// Line-item group begins here. Its account id, dates, product code and resource id are
            /// independent strings, and none of them is derived from a product or bill field.
            /// </summary>
            public string LineItemUsageAccountId { get; set; }
            public string LineItemLineItemType { get; set; }
            /// <summary>
            /// Usage start and end are text, like the billing-period dates, so ordering them
            /// compares characters, and nothing enforces that the start precedes the end.
            /// </summary>
            public string LineItemUsageStartDate { get; set; }
            public string LineItemUsageEndDate { get; set; }
            /// <summary>
            /// LineItemProductCode is independent of ProductProductName and ProductServicecode
            /// below. Setting one leaves the others null unless they are passed as well.
            /// </summary>
            public string LineItemProductCode { get; set; }
            public string LineItemUsageType { get; set; }
            public string LineItemOperation { get; set; }
            public string LineItemAvailabilityZone { get; set; }
            public string LineItemResourceId { get; set; }
            /// <summary>
            /// Usage amount, normalization factor and normalized usage amount are three independent
            /// strings. The normalized amount is not computed from the other two, so a caller
            /// passing only the first two gets null in the third.
            /// </summary>
            public string LineItemUsageAmount { get; set; }
            public string LineItemNormalizationFactor { get; set; }
            public string LineItemNormalizedUsageAmount { get; set; }
            /// <summary>
            /// The currency code is stored once per record and is not linked to PricingCurrency
            /// further down. The two can differ, or either can be null.
            /// </summary>
            public string LineItemCurrencyCode { get; set; }
            /// <summary>
            /// Rates and costs are strings, so any arithmetic needs parsing first. Compared as
            /// text, "10.2" sorts before "9.5" because the character '1' comes before '9'.
            /// </summary>
            public string LineItemUnblendedRate { get; set; }
            public string LineItemUnblendedCost { get; set; }
            public string LineItemBlendedRate { get; set; }
            public string LineItemBlendedCost { get; set; }
            public string LineItemLineItemDescription { get; set; }
            public string LineItemTaxType { get; set; }
            /// <summary>
            /// The net unblended rate and cost sit beside the plain unblended pair but are set only
            /// from their own parameters. No net figure is worked out from a gross one and a
            /// discount here.
            /// </summary>
            public string LineItemNetUnblendedRate { get; set; }
            public string LineItemNetUnblendedCost { get; set; }
            public string LineItemLegalEntity { get; set; }
            /// <summary>
            /// The product group starts here and runs to ProductVpcnetworkingsupport, the largest
            /// block. Several names recur in other groups as separate properties:
            /// ProductAvailabilityZone and LineItemAvailabilityZone, ProductOperation and
            /// LineItemOperation, ProductUsagetype and LineItemUsageType, ProductPurchaseOption and
            /// PricingPurchaseOption. Setting one never fills its twin.
            /// </summary>
            public string ProductProductName { get; set; }
            public string ProductPurchaseOption { get; set; }
            public string ProductAlarmType { get; set; }
            public string ProductAttachmentType { get; set; }
            public string ProductAvailability { get; set; }
            public string ProductAvailabilityZone { get; set; }
            public string ProductBundle { get; set; }
            public string ProductBundleDescription { get; set; }
            public string ProductBundleGroup { get; set; }
            public string ProductCacheEngine { get; set; }
            public string ProductCacheType { get; set; }
            public string ProductCapacitystatus { get; set; }
            public string ProductCategory { get; set; }
            public string ProductCiType { get; set; }
            public string ProductClassicnetworkingsupport { get; set; }
            public string ProductClockSpeed { get; set; }
            public string ProductContentType { get; set; }
            public string ProductComment { get; set; }
            public string ProductCputype { get; set; }
            /// <summary>
            /// This value is a string, not a boolean, like the Intel flags and the
            /// networking-support fields. Whatever text the caller passes is kept verbatim, so a
            /// test for a true value has to match that exact text.
            /// </summary>
            public string ProductCurrentGeneration { get; set; }
            public string ProductData { get; set; }
            public string ProductDatabaseEdition { get; set; }
            public string ProductDatabaseEngine { get; set; }
            public string ProductDedicatedEbsThroughput { get; set; }
            public string ProductDeploymentOption { get; set; }
            public string ProductDescription { get; set; }
            public string ProductDirectorySize { get; set; }
            public string ProductDirectoryType { get; set; }
            public string ProductDirectoryTypeDescription { get; set; }
            public string ProductDurability { get; set; }
            public string ProductEcu { get; set; }
            public string ProductEndpoint { get; set; }
            public string ProductEndpointType { get; set; }
            public string ProductEngine { get; set; }
            public string ProductEngineCode { get; set; }
            public string ProductEnhancedNetworkingSupported { get; set; }
            public string ProductEquivalentondemandsku { get; set; }
            public string ProductEventType { get; set; }
            public string ProductFeeCode { get; set; }
            public string ProductFeeDescription { get; set; }
            public string ProductFileSystemType { get; set; }
            public string ProductFreeTrial { get; set; }
            public string ProductFromLocation { get; set; }
            public string ProductFromLocationType { get; set; }
            public string ProductFromRegionCode { get; set; }
            public string ProductGroup { get; set; }
            public string ProductGroupDescription { get; set; }
            public string ProductInstance { get; set; }
            public string ProductInstanceFamily { get; set; }
            public string ProductInstanceType { get; set; }
            public string ProductInstanceTypeFamily { get; set; }
            /// <summary>
            /// Three separate strings, one per processor feature, with no combined field. A filter
            /// on processor features has to look at each property individually.
            /// </summary>
            public string ProductIntelAvx2Available { get; set; }
            public string ProductIntelAvxAvailable { get; set; }
            public string ProductIntelTurboAvailable { get; set; }
            public string ProductLicense { get; set; }
            public string ProductLicenseModel { get; set; }
            public string ProductLocation { get; set; }
            public string ProductLocationType { get; set; }
            public string ProductLogsDestination { get; set; }
            public string ProductMarketoption { get; set; }
            /// <summary>
            /// The IOPS, throughput and volume-size limits are text. Range checks need parsing
            /// first, and nothing enforces that a minimum size stays below the matching maximum.
            /// </summary>
            public string ProductMaxIopsBurstPerformance { get; set; }
            public string ProductMaxIopsvolume { get; set; }
            public string ProductMaxThroughputvolume { get; set; }
            public string ProductMaxVolumeSize { get; set; }
            public string ProductMaximumExtendedStorage { get; set; }
            public string ProductMaximumStorageVolume { get; set; }
            /// <summary>
            /// Memory is stored as text with no unit handling, so comparing two records by memory
            /// needs the caller to parse both values.
            /// </summary>
            public string ProductMemory { get; set; }
            public string ProductMemorytype { get; set; }
            public string ProductMessageDeliveryFrequency { get; set; }
            public string ProductMessageDeliveryOrder { get; set; }
            public string ProductMinVolumeSize { get; set; }
            public string ProductMinimumStorageVolume { get; set; }
            public string ProductNetworkPerformance { get; set; }
            public string ProductNormalizationSizeFactor { get; set; }
            public string ProductOperatingSystem { get; set; }
            public string ProductOperation { get; set; }
            public string ProductOrigin { get; set; }
            public string ProductParameterType { get; set; }
            public string ProductPhysicalProcessor { get; set; }
            /// <summary>
            /// Six Plato-prefixed fields, with names kept as they stand. Each is set only from the
            /// parameter of the same name with a lowercase first letter.
            /// </summary>
            public string ProductPlatopricingtype { get; set; }
            public string ProductPlatoprotocoltype { get; set; }
            public string ProductPlatostoragetype { get; set; }
            public string ProductPlatotrafficdirection { get; set; }
            public string ProductPlatousagetype { get; set; }
            public string ProductPlatovolumetype { get; set; }
            public string ProductPreInstalledSw { get; set; }
            public string ProductProcessorArchitecture { get; set; }
            public string ProductProcessorFeatures { get; set; }
            public string ProductProductFamily { get; set; }
            public string ProductProvisioned { get; set; }
            public string ProductPurchaseterm { get; set; }
            public string ProductQueueType { get; set; }
            public string ProductRecipient { get; set; }
            /// <summary>
            /// ProductRegion and ProductRegionCode are independent strings, alongside
            /// ProductFromRegionCode and ProductToRegionCode. None is filled from another, so a
            /// record can carry a code without a name, or the reverse.
            /// </summary>
            public string ProductRegion { get; set; }
            public string ProductRegionCode { get; set; }
            public string ProductRequestDescription { get; set; }
            public string ProductRequestType { get; set; }
            public string ProductResourceEndpoint { get; set; }
            public string ProductResourceType { get; set; }
            public string ProductRootvolume { get; set; }
            public string ProductRoutingTarget { get; set; }
            public string ProductRoutingType { get; set; }
            public string ProductRunningMode { get; set; }
            /// <summary>
            /// Service code and service name are separate strings. Neither is looked up from the
            /// other or from LineItemProductCode.
            /// </summary>
            public string ProductServicecode { get; set; }
            public string ProductServicename { get; set; }
            /// <summary>
            /// ProductSku and ProductEquivalentondemandsku are distinct properties. Each is set
            /// only from its own parameter, with no check that they differ or match.
            /// </summary>
            public string ProductSku { get; set; }
            public string ProductSoftwareIncluded { get; set; }
            public string ProductSteps { get; set; }
            public string ProductStandardStorageRetentionIncluded { get; set; }
            public string ProductStorage { get; set; }
            public string ProductStorageClass { get; set; }
            public string ProductStorageMedia { get; set; }
            public string ProductStorageType { get; set; }
            public string ProductTenancy { get; set; }
            public string ProductThroughput { get; set; }
            public string ProductThroughputCapacity { get; set; }
            public string ProductToLocation { get; set; }
            public string ProductToLocationType { get; set; }
            public string ProductToRegionCode { get; set; }
            public string ProductTransferType { get; set; }
            public string ProductType { get; set; }
            public string ProductUsagetype { get; set; }
            public string ProductUservolume { get; set; }
            public string ProductVcpu { get; set; }
            public string ProductVersion { get; set; }
            public string ProductVolumeApiName { get; set; }
            public string ProductVolumeType { get; set; }
            public string ProductVpcnetworkingsupport { get; set; }
            /// <summary>
            /// Pricing group. PricingCurrency and PricingUnit are not tied to LineItemCurrencyCode.
            /// The public on-demand cost and rate are text, and nothing compares them with the
            /// line-item costs.
            /// </summary>
            public string PricingLeaseContractLength { get; set; }
            public string PricingOfferingClass { get; set; }
            public string PricingPurchaseOption { get; set; }
            public string PricingRateCode { get; set; }
            /// <summary>
            /// Rate code and rate id are both kept as opaque strings, with no parsing or
            /// cross-check against other fields.
            /// </summary>
            public string PricingRateId { get; set; }
            public string PricingCurrency { get; set; }
            public string PricingPublicOnDemandCost { get; set; }
            public string PricingPublicOnDemandRate { get; set; }
            public string PricingTerm { get; set; }
            public string PricingUnit { get; set; }
            /// <summary>
            /// Reservation group, held entirely as strings. Counts such as
            /// ReservationNumberOfReservations are not integers, so totals need parsing. In C#,
            /// adding "2" and "3" as strings concatenates them to "23" rather than giving 5.
            /// </summary>
            public string ReservationAmortizedUpfrontCostForUsage { get; set; }
            public string ReservationAmortizedUpfrontFeeForBillingPeriod { get; set; }
            public string ReservationEffectiveCost { get; set; }
            public string ReservationEndTime { get; set; }
            public string ReservationModificationStatus { get; set; }
            /// <summary>
            /// The net reservation values parallel the non-net ones but come only from their own
            /// parameters. Passing ReservationEffectiveCost alone leaves
            /// ReservationNetEffectiveCost null.
            /// </summary>
            public string ReservationNetAmortizedUpfrontCostForUsage { get; set; }
            public string ReservationNetAmortizedUpfrontFeeForBillingPeriod { get; set; }
            public string ReservationNetEffectiveCost { get; set; }
            public string ReservationNetRecurringFeeForUsage { get; set; }
            public string ReservationNetUnusedAmortizedUpfrontFeeForBillingPeriod { get; set; }
            public string ReservationNetUnusedRecurringFee { get; set; }
            public string ReservationNetUpfrontValue { get; set; }
            /// <summary>
            /// Units per reservation, number of reservations and total reserved units are stored
            /// separately. The total is not checked against the product of the other two, so "4"
            /// and "3" may sit beside any total text, not only "12".
            /// </summary>
            public string ReservationNormalizedUnitsPerReservation { get; set; }
            public string ReservationNumberOfReservations { get; set; }
            public string ReservationRecurringFeeForUsage { get; set; }
            /// <summary>
            /// Start and end times are strings, and nothing checks their order or that either is
            /// present.
            /// </summary>
            public string ReservationStartTime { get; set; }
            public string ReservationSubscriptionId { get; set; }
            public string ReservationTotalReservedNormalizedUnits { get; set; }
            public string ReservationTotalReservedUnits { get; set; }
            public string ReservationUnitsPerReservation { get; set; }
            public string ReservationUnusedAmortizedUpfrontFeeForBillingPeriod { get; set; }
            public string ReservationUnusedNormalizedUnitQuantity { get; set; }
            public string ReservationUnusedQuantity { get; set; }
            public string ReservationUnusedRecurringFee { get; set; }
            public string ReservationUpfrontValue { get; set; }
            /// <summary>
            /// Two discount fields only. No discount is applied to, or subtracted from, any cost
            /// field in this class.
            /// </summary>
            public string DiscountEdpDiscount { get; set; }
            public string DiscountTotalDiscount { get; set; }
            /// <summary>
            /// Savings-plan group. Commitment amounts are text and are not summed, nor compared
            /// with the used commitment.
            /// </summary>
            public string SavingsPlanTotalCommitmentToDate { get; set; }
            /// <summary>
            /// The ARN is kept as an opaque string; nothing parses it or checks it against any
            /// region or account field.
            /// </summary>
            public string SavingsPlanSavingsPlanARN { get; set; }
            public string SavingsPlanSavingsPlanRate { get; set; }
            public string SavingsPlanUsedCommitment { get; set; }
            public string SavingsPlanSavingsPlanEffectiveCost { get; set; }
            public string SavingsPlanAmortizedUpfrontCommitmentForBillingPeriod { get; set; }
            public string SavingsPlanRecurringCommitmentForBillingPeriod { get; set; }
            public string SavingsPlanStartTime { get; set; }
            public string SavingsPlanEndTime { get; set; }
            public string SavingsPlanOfferingType { get; set; }
            public string SavingsPlanPaymentOption { get; set; }
            public string SavingsPlanPurchaseTerm { get; set; }
            public string SavingsPlanRegion { get; set; }
            /// <summary>
            /// Like the net reservation fields, the net savings-plan values come only from their
            /// own parameters and are never derived from the non-net amounts above.
            /// </summary>
            public string SavingsPlanNetSavingsPlanEffectiveCost { get; set; }
            public string SavingsPlanNetAmortizedUpfrontCommitmentForBillingPeriod { get; set; }
            public string SavingsPlanNetRecurringCommitmentForBillingPeriod { get; set; }
            /// <summary>
            /// Resource tags are a fixed list of named properties rather than a dictionary, so a
            /// tag with no matching property has nowhere to go. Recording a new tag takes a
            /// property, a parameter and an initializer line.
            /// </summary>
            public string ResourceTagsAwsCloudformationStackName { get; set; }
            public string ResourceTagsAwsCreatedBy { get; set; }
            public string ResourceTagsUserDBLicense { get; set; }
            public string ResourceTagsUserDescription { get; set; }
            public string ResourceTagsUserDeviceCategory { get; set; }
            public string ResourceTagsUserDivision { get; set; }
            public string ResourceTagsUserEnvironment { get; set; }
            public string ResourceTagsUserName { get; set; }
            public string ResourceTagsUserOS { get; set; }
            public string ResourceTagsUserRole { get; set; }
            public string ResourceTagsUserSubAccountGL { get; set; }
            public string ResourceTagsUserSubAccountName { get; set; }
            /// <summary>
            /// The last property, matching the last constructor parameter and the last initializer
            /// line. By name it belongs with the cost-category fields, though it is declared apart
            /// from them, and a positional caller must supply every earlier argument to reach it.
            /// </summary>
            public string CostCategoryNextGenCosts { get; set; }
        }
    }
}
