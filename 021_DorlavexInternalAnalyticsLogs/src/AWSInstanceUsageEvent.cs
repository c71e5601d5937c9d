/*
 * Packs one instance's monthly usage and cost record into an INoOrganisationEventLog. The nested
 * structure holds seventy-seven text fields. The long constructor copies each argument into the
 * matching property, and the other constructor adopts a ready-made structure. LogStructure is
 * fixed after construction, and PayloadToString forwards it to MetricsLogger, so the payload gets
 * whatever the structure holds at that moment.
 */
namespace Dorlavex.InternalAnalytics.Logs
{
    public class AWSInstanceUsageEvent : INoOrganisationEventLog
    {
        public TypeEnum GetLogType()
        {
            return LogType;
        }

        public string GetSource()
        {
            return Source;
        }

        /// <summary>
        /// Static and shared, so every instance reports the same tag, and reassigning it affects
        /// instances already created.
        /// </summary>
        public static TypeEnum LogType = TypeEnum.AWS_INSTANCE_USAGE;
        public static string Source = "CloudHealth";

        /// <summary>
        /// Stores the given reference, so the caller and this event share one structure. A bare
        /// null literal binds here, not to the optional-argument constructor, and leaves
        /// LogStructure null.
        /// </summary>
        public AWSInstanceUsageEvent(AWSInstanceUsageEventStructure properties)
        {
            LogStructure = properties;
        }

        /// <summary>
        /// Every field is a string, so hours, percentages, costs, dates and flags arrive as text,
        /// and nothing here parses, rounds or range-checks them.
        /// </summary>
        public class AWSInstanceUsageEventStructure : ILogStructure
        {
            public string InstanceEventId { get; set; }
            public string Month { get; set; }
            /// <summary>
            /// TotalHours is not computed from the on-demand, reserved, spot and savings-plan hours
            /// below. Each is set from its own argument, so a payload can carry totals that do not
            /// add up.
            /// </summary>
            public string TotalHours { get; set; }
            public string OnDemandHours { get; set; }
            public string ReservedHours { get; set; }
            public string SpotHours { get; set; }
            public string Ec2SavingsPlanHours { get; set; }
            public string ComputeSavingsPlanHours { get; set; }
            /// <summary>
            /// The three percentage fields are stored as given, and nothing fixes whether a value
            /// means a fraction or a whole percent.
            /// </summary>
            public string UsedPct { get; set; }
            public string ReservationPct { get; set; }
            public string SavingsPlanPct { get; set; }
            /// <summary>
            /// The cost fields keep no sums either. TotalCost is not derived from ComputeCost or
            /// the other parts, and the EBS and amortized totals are independent of their
            /// components.
            /// </summary>
            public string FullCost { get; set; }
            public string TotalCost { get; set; }
            public string ComputeCost { get; set; }
            public string Ec2IoCost { get; set; }
            public string Ec2OptimizedEbsSurchargeCost { get; set; }
            public string Ec2DedicatedTenancyCost { get; set; }
            public string Ec2CpuCreditsCost { get; set; }
            public string Ec2OtherCost { get; set; }
            public string EbsTotalCost { get; set; }
            public string EbsStorageCost { get; set; }
            public string EbsIoCost { get; set; }
            public string EbsPiopsCost { get; set; }
            public string AvgAmortizedCost { get; set; }
            public string SpAmortizedCost { get; set; }
            public string RiAmortizedCost { get; set; }
            public string TotalAmortizedCost { get; set; }
            /// <summary>
            /// InstanceId and InstanceIId are two separate properties filled from separate
            /// arguments. They are not kept equal, and mixing up the two arguments compiles because
            /// both are strings.
            /// </summary>
            public string InstanceId { get; set; }
            public string Name { get; set; }
            public string State { get; set; }
            public string AttachedEbs { get; set; }
            public string Ip { get; set; }
            public string Dns { get; set; }
            public string PrivateIp { get; set; }
            public string PrivateDns { get; set; }
            /// <summary>
            /// LaunchDate, CreatedAt, UpdatedAt and DerivedAt are plain strings, so their format is
            /// whatever the caller passes.
            /// </summary>
            public string LaunchDate { get; set; }
            public string PricePerMonth { get; set; }
            public string TotalCostForMonth { get; set; }
            public string CurrentProjectedCost { get; set; }
            public string HourlyCost { get; set; }
            public string Key { get; set; }
            public string IsMonitored { get; set; }
            public string IsSpot { get; set; }
            public string Architecture { get; set; }
            public string IsEbsOptimized { get; set; }
            public string RootDeviceName { get; set; }
            public string RootDeviceType { get; set; }
            /// <summary>
            /// Tags and Groups are single strings, so any list must be turned into text by the
            /// caller; this class neither joins nor splits it.
            /// </summary>
            public string Tags { get; set; }
            public string IsActive { get; set; }
            public string Tenancy { get; set; }
            public string VpcId { get; set; }
            public string ImageId { get; set; }
            public string ClientToken { get; set; }
            public string KernelId { get; set; }
            public string PlacementGroup { get; set; }
            public string RamdiskId { get; set; }
            public string VirtualizationType { get; set; }
            public string Hypervisor { get; set; }
            public string Groups { get; set; }
            public string Reason { get; set; }
            public string CreatedAt { get; set; }
            public string UpdatedAt { get; set; }
            /// <summary>
            /// UserData and OwnerEmail go into the structure unchanged; this class does no masking
            /// or trimming before the payload is built.
            /// </summary>
            public string UserData { get; set; }
            /// <summary>
            /// Flags such as HasAnsible, IsSpot and IsActive are text too, so "true", "True" and
            /// "1" are all accepted and none is normalised.
            /// </summary>
            public string HasAnsible { get; set; }
            public string HasChef { get; set; }
            public string HasPuppet { get; set; }
            public string LaunchedBy { get; set; }
            public string OwnerEmail { get; set; }
            public string TerminatedBy { get; set; }
            public string IsDerived { get; set; }
            public string DerivedAt { get; set; }
            public string CurrentReservationPct { get; set; }
            public string InstanceIId { get; set; }
            public string AccountName { get; set; }
            public string RegionName { get; set; }
            public string InstanceTypeApiName { get; set; }
            public string InstanceTypeName { get; set; }

            /// <summary>
            /// The outer constructor's object initializer relies on this parameterless constructor.
            /// </summary>
            public AWSInstanceUsageEventStructure()
            {
            }
        }

        /// <summary>
        /// All seventy-seven arguments are optional strings defaulting to null, so omitted fields
        /// stay null. A positional call that shifts one argument silently fills every later field
        /// wrongly; named arguments avoid that.
        /// </summary>
        public AWSInstanceUsageEvent(string instanceEventId = null, string month = null, string totalHours = null, string onDemandHours = null, string reservedHours = null, string spotHours = null, string ec2SavingsPlanHours = null, string computeSavingsPlanHours = null, string usedPct = null, string reservationPct = null, string savingsPlanPct = null, string fullCost = null, string totalCost = null, string computeCost = null, string ec2IoCost = null, string ec2OptimizedEbsSurchargeCost = null, string ec2DedicatedTenancyCost = null, string ec2CpuCreditsCost = null, string ec2OtherCost = null, string ebsTotalCost = null, string ebsStorageCost = null, string ebsIoCost = null, string ebsPiopsCost = null, string avgAmortizedCost = null, string spAmortizedCost = null, string riAmortizedCost = null, string totalAmortizedCost = null, string instanceId = null, string name = null, string state = null, string attachedEbs = null, string ip = null, string dns = null, string privateIp = null, string privateDns = null, string launchDate = null, string pricePerMonth = null, string totalCostForMonth = null, string currentProjectedCost = null, string hourlyCost = null, string key = null, string isMonitored = null, string isSpot = null, string architecture = null, string isEbsOptimized = null, string rootDeviceName = null, string rootDeviceType = null, string tags = null, string isActive = null, string tenancy = null, string vpcId = null, string imageId = null, string clientToken = null, string kernelId = null, string placementGroup = null, string ramdiskId = null, string virtualizationType = null, string hypervisor = null, string groups = null, string reason = null, string createdAt = null, string updatedAt = null, string userData = null, string hasAnsible = null, string hasChef = null, string hasPuppet = null, string launchedBy = null, string ownerEmail = null, string terminatedBy = null, string isDerived = null, string derivedAt = null, string currentReservationPct = null, string instanceIId = null, string accountName = null, string regionName = null, string instanceTypeApiName = null, string instanceTypeName = null)
        {
            // The initializer lists properties in parameter order, which makes a missing or
            // doubled mapping easier to spot when a field is added to both the structure and the
            // signature.
            LogStructure = new AWSInstanceUsageEventStructure()
            {
                InstanceEventId = instanceEventId,
                Month = month,
                TotalHours = totalHours,
                OnDemandHours = onDemandHours,
                ReservedHours = reservedHours,
                SpotHours = spotHours,
                Ec2SavingsPlanHours = ec2SavingsPlanHours,
                ComputeSavingsPlanHours = computeSavingsPlanHours,
                UsedPct = usedPct,
                ReservationPct = reservationPct,
                SavingsPlanPct = savingsPlanPct,
                FullCost = fullCost,
                TotalCost = totalCost,
                ComputeCost = computeCost,
                Ec2IoCost = ec2IoCost,
                Ec2OptimizedEbsSurchargeCost = ec2OptimizedEbsSurchargeCost,
                Ec2DedicatedTenancyCost = ec2DedicatedTenancyCost,
                Ec2CpuCreditsCost = ec2CpuCreditsCost,
                Ec2OtherCost = ec2OtherCost,
                EbsTotalCost = ebsTotalCost,
                EbsStorageCost = ebsStorageCost,
                EbsIoCost = ebsIoCost,
                EbsPiopsCost = ebsPiopsCost,
                AvgAmortizedCost = avgAmortizedCost,
                SpAmortizedCost = spAmortizedCost,
                RiAmortizedCost = riAmortizedCost,
                TotalAmortizedCost = totalAmortizedCost,
                InstanceId = instanceId,
                Name = name,
                State = state,
                AttachedEbs = attachedEbs,
                Ip = ip,
                Dns = dns,
                PrivateIp = privateIp,
                PrivateDns = privateDns,
                LaunchDate = launchDate,
                PricePerMonth = pricePerMonth,
                TotalCostForMonth = totalCostForMonth,
                CurrentProjectedCost = currentProjectedCost,
                HourlyCost = hourlyCost,
                Key = key,
                IsMonitored = isMonitored,
                IsSpot = isSpot,
                Architecture = architecture,
                IsEbsOptimized = isEbsOptimized,
                RootDeviceName = rootDeviceName,
                RootDeviceType = rootDeviceType,
                Tags = tags,
                IsActive = isActive,
                Tenancy = tenancy,
                VpcId = vpcId,
                ImageId = imageId,
                ClientToken = clientToken,
                KernelId = kernelId,
                PlacementGroup = placementGroup,
                RamdiskId = ramdiskId,
                VirtualizationType = virtualizationType,
                Hypervisor = hypervisor,
                Groups = groups,
                Reason = reason,
                CreatedAt = createdAt,
                UpdatedAt = updatedAt,
                UserData = userData,
                HasAnsible = hasAnsible,
                HasChef = hasChef,
                HasPuppet = hasPuppet,
                LaunchedBy = launchedBy,
                OwnerEmail = ownerEmail,
                TerminatedBy = terminatedBy,
                IsDerived = isDerived,
                DerivedAt = derivedAt,
                CurrentReservationPct = currentReservationPct,
                InstanceIId = instanceIId,
                AccountName = accountName,
                RegionName = regionName,
                InstanceTypeApiName = instanceTypeApiName,
                InstanceTypeName = instanceTypeName,
            };
        }

        /// <summary>
        /// Typed as the interface, so callers must cast back to the nested structure to read or
        /// change individual fields.
        /// </summary>
        public ILogStructure LogStructure { get; }


        /// <summary>
        /// Reads LogStructure at call time, so edits made through a cast after construction are
        /// included.
        /// </summary>
        public string PayloadToString()
        {
            return MetricsLogger.PayloadToString(LogStructure);
        }
    }
}
