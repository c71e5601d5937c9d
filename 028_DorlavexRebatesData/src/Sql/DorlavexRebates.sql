-- Creates the rebates database and its RBT tables where they are missing; safe to run again.
-- DorlavexRebates is replaced by the rebates database name when the script runs (Dorlavex.Rebates.Data.Database).
IF NOT EXISTS (SELECT name FROM master.sys.databases WHERE name = 'DorlavexRebates')
BEGIN
    CREATE DATABASE DorlavexRebates COLLATE SQL_Latin1_General_CP1_CI_AS;
END
GO

USE DorlavexRebates
GO

IF OBJECT_ID(N'dbo.RBTMapping', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[RBTMapping]
    (
    [ID] UNIQUEIDENTIFIER NOT NULL,
    [Type] NVARCHAR(50) NULL,
    [MappedToID] INT NOT NULL,
    [MappedToName] NVARCHAR(255) NULL,
    [DatabaseId] INT NULL,
    CONSTRAINT [PK_RBTMapping] PRIMARY KEY ([ID])
    );
END
GO

IF OBJECT_ID(N'dbo.RBTSchedule', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[RBTSchedule]
    (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [Frequency] INT NOT NULL,
    [CalculationDate] INT NOT NULL,
    [Selection] INT NOT NULL,
    [Timezone] NVARCHAR(100) NULL,
    [PostCalculationAction] INT NOT NULL,
    [TransactionRange] INT NOT NULL,
    [TransactionEndFixed] DATETIME NULL,
    [TransactionEndOffset] INT NULL,
    [TransactionEndOffsetType] INT NULL,
    [TransactionStartFixed] DATETIME NULL,
    [TransactionStartOffset] INT NULL,
    [TransactionStartOffsetType] INT NULL,
    CONSTRAINT [PK_RBTSchedule] PRIMARY KEY ([ID])
    );
END
GO

IF OBJECT_ID(N'dbo.RBTScheduleDatabaseBuild', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[RBTScheduleDatabaseBuild]
    (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [ScheduleID] INT NOT NULL,
    [DatabaseId] INT NULL,
    CONSTRAINT [PK_RBTScheduleDatabaseBuild] PRIMARY KEY ([ID])
    );
END
GO

IF OBJECT_ID(N'dbo.RBTSetup', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[RBTSetup]
    (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [Payable] BIT NOT NULL CONSTRAINT [DF_RBTSetup_Payable] DEFAULT 0,
    [Receivable] BIT NOT NULL CONSTRAINT [DF_RBTSetup_Receivable] DEFAULT 0,
    [PayableCalculationBaseScalarID] UNIQUEIDENTIFIER NULL,
    [PayableCalculationQTYScalarID] UNIQUEIDENTIFIER NULL,
    [PayableCalculationStreamID] UNIQUEIDENTIFIER NULL,
    [ReceivableCalculationBaseScalarID] UNIQUEIDENTIFIER NULL,
    [ReceivableCalculationQTYScalarID] UNIQUEIDENTIFIER NULL,
    [ReceivableCalculationStreamID] UNIQUEIDENTIFIER NULL,
    [DefaultYearlyBracketPeriodStartMonth] INT NULL,
    [CalculationPrecision] TINYINT NOT NULL CONSTRAINT [DF_RBTSetup_CalculationPrecision] DEFAULT 0,
    [DisplayPrecision] TINYINT NOT NULL CONSTRAINT [DF_RBTSetup_DisplayPrecision] DEFAULT 0,
    [EditableCalculationDate] BIT NOT NULL CONSTRAINT [DF_RBTSetup_EditableCalculationDate] DEFAULT 0,
    [Description] NVARCHAR(MAX) NULL,
    [Name] NVARCHAR(255) NULL,
    [ModifiedBy] NVARCHAR(255) NULL,
    [ModifiedOn] DATETIME NULL,
    [LastCalculated] DATETIME NULL,
    [JobID] NVARCHAR(255) NULL,
    [IsActive] BIT NOT NULL CONSTRAINT [DF_RBTSetup_IsActive] DEFAULT 0,
    [DatabaseId] INT NULL,
    [CurrentVersion] INT NOT NULL CONSTRAINT [DF_RBTSetup_CurrentVersion] DEFAULT 0,
    [DateRangeType] INT NOT NULL CONSTRAINT [DF_RBTSetup_DateRangeType] DEFAULT 0,
    [DateRangeFieldName] NVARCHAR(MAX) NULL,
    [TransactionTable] INT NOT NULL CONSTRAINT [DF_RBTSetup_TransactionTable] DEFAULT 0,
    [FilterVersion] INT NOT NULL CONSTRAINT [DF_RBTSetup_FilterVersion] DEFAULT 0,
    [FilterAlias] NVARCHAR(MAX) NULL,
    [DimensionPathID] INT NOT NULL CONSTRAINT [DF_RBTSetup_DimensionPathID] DEFAULT 0,
    [TransactionIDFieldName] NVARCHAR(MAX) NULL,
    [TransactionDateFieldName] NVARCHAR(MAX) NULL,
    [TransactionAmountFieldName] NVARCHAR(MAX) NULL,
    [PayReceiveFieldName] NVARCHAR(MAX) NULL,
    [TransactionQuantityFieldName] NVARCHAR(MAX) NULL,
    [CurrencyFieldName] NVARCHAR(MAX) NULL,
    [CurrencyDateFieldName] NVARCHAR(MAX) NULL,
    [HierarchyID] INT NOT NULL CONSTRAINT [DF_RBTSetup_HierarchyID] DEFAULT 0,
    [StoreLevelNumber] INT NOT NULL CONSTRAINT [DF_RBTSetup_StoreLevelNumber] DEFAULT 0,
    [FilterDataSpaceId] INT NULL,
    [FilterSourceID] INT NULL,
    [DimensionPath2ID] INT NULL,
    [FXRateCurrency] NVARCHAR(MAX) NULL,
    [FXTable] UNIQUEIDENTIFIER NOT NULL CONSTRAINT [DF_RBTSetup_FXTable] DEFAULT '00000000-0000-0000-0000-000000000000',
    [FXCurrency] UNIQUEIDENTIFIER NOT NULL CONSTRAINT [DF_RBTSetup_FXCurrency] DEFAULT '00000000-0000-0000-0000-000000000000',
    [FXDate] UNIQUEIDENTIFIER NOT NULL CONSTRAINT [DF_RBTSetup_FXDate] DEFAULT '00000000-0000-0000-0000-000000000000',
    [FXRate] UNIQUEIDENTIFIER NOT NULL CONSTRAINT [DF_RBTSetup_FXRate] DEFAULT '00000000-0000-0000-0000-000000000000',
    [IsLocked] BIT NOT NULL CONSTRAINT [DF_RBTSetup_IsLocked] DEFAULT 0,
    [TransactionRowsPostedOnGenerate] BIT NULL,
    [ScheduleID] INT NULL,
    [AppVersion] NVARCHAR(50) NULL,
    CONSTRAINT [PK_RBTSetup] PRIMARY KEY ([ID])
    );
END
GO

IF OBJECT_ID(N'dbo.RBTColorCoding', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[RBTColorCoding]
    (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [SetupID] INT NOT NULL,
    CONSTRAINT [PK_RBTColorCoding] PRIMARY KEY ([ID])
    );
END
GO

IF OBJECT_ID(N'dbo.RBTGroup', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[RBTGroup]
    (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [Description] NVARCHAR(MAX) NULL,
    [SetupID] INT NOT NULL,
    CONSTRAINT [PK_RBTGroup] PRIMARY KEY ([ID])
    );
END
GO

IF OBJECT_ID(N'dbo.RBTMasterHeader', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[RBTMasterHeader]
    (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [Code] NVARCHAR(255) NULL,
    [Description] NVARCHAR(MAX) NULL,
    [Type] INT NOT NULL,
    [CalculationBasedOnID] UNIQUEIDENTIFIER NOT NULL,
    [BasedOnLinkField] NVARCHAR(MAX) NULL,
    [DateLastPosted] DATETIME NULL,
    [Active] BIT NOT NULL,
    [TransactionStartMonth] DATETIME NULL,
    [TransactionEndMonth] DATETIME NULL,
    [AlternateBracketMasterHeaderID] INT NULL,
    [Created] DATETIME NULL,
    [CreatedBy] NVARCHAR(255) NULL,
    [LastModified] DATETIME NULL,
    [LastModifiedBy] NVARCHAR(255) NULL,
    [PaymentFrequency] TINYINT NULL,
    [SetupID] INT NOT NULL,
    [IsNew] BIT NULL,
    CONSTRAINT [PK_RBTMasterHeader] PRIMARY KEY ([ID])
    );
END
GO

IF OBJECT_ID(N'dbo.RBTMasterHeaderGroup', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[RBTMasterHeaderGroup]
    (
    [MasterHeaderID] INT NOT NULL,
    [GroupID] INT NOT NULL,
    CONSTRAINT [PK_RBTMasterHeaderGroup] PRIMARY KEY ([MasterHeaderID], [GroupID])
    );
END
GO

IF OBJECT_ID(N'dbo.RBTMasterDetail', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[RBTMasterDetail]
    (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [MasterHeaderID] INT NOT NULL,
    [BasedOnID] UNIQUEIDENTIFIER NULL,
    [BasedOnLinkField] NVARCHAR(MAX) NULL,
    [DateFrom] DATETIME NOT NULL,
    [DateTo] DATETIME NULL,
    CONSTRAINT [PK_RBTMasterDetail] PRIMARY KEY ([ID])
    );
END
GO

IF OBJECT_ID(N'dbo.RBTBracketPeriod', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[RBTBracketPeriod]
    (
    [ID] TINYINT NOT NULL,
    [Name] NVARCHAR(255) NULL,
    CONSTRAINT [PK_RBTBracketPeriod] PRIMARY KEY ([ID])
    );
END
GO

IF OBJECT_ID(N'dbo.RBTCalculationMethod', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[RBTCalculationMethod]
    (
    [ID] TINYINT NOT NULL,
    [Name] NVARCHAR(255) NULL,
    CONSTRAINT [PK_RBTCalculationMethod] PRIMARY KEY ([ID])
    );
END
GO

IF OBJECT_ID(N'dbo.RBTSeasonalCalendar', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[RBTSeasonalCalendar]
    (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [Name] NVARCHAR(255) NULL,
    [Description] NVARCHAR(MAX) NULL,
    [Data] NVARCHAR(MAX) NULL,
    CONSTRAINT [PK_RBTSeasonalCalendar] PRIMARY KEY ([ID])
    );
END
GO

IF OBJECT_ID(N'dbo.RBTBracketHeader', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[RBTBracketHeader]
    (
    [MasterDetailID] INT NOT NULL,
    [CalculationMethodID] TINYINT NOT NULL,
    [BracketPeriodID] TINYINT NOT NULL,
    [CumulativePeriodStart] DATETIME NULL,
    [BracketBasisID] UNIQUEIDENTIFIER NOT NULL,
    [Retrospective] BIT NOT NULL,
    [ProRata] BIT NOT NULL,
    [YearlyBracketPeriodStart] TINYINT NULL,
    [ReferencePeriodStartMonth] DATETIME NULL,
    [ReferencePeriodEndMonth] DATETIME NULL,
    [CalculationTypeID] TINYINT NOT NULL,
    [SeasonalCalendarID] INT NULL,
    [RetrospectiveType] NVARCHAR(50) NULL,
    [RetrospectiveThreshold] DECIMAL(18, 6) NULL,
    CONSTRAINT [PK_RBTBracketHeader] PRIMARY KEY ([MasterDetailID])
    );
END
GO

IF OBJECT_ID(N'dbo.RBTBracketDetail', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[RBTBracketDetail]
    (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [MasterDetailID] INT NOT NULL,
    [BracketFromAmount] DECIMAL(18, 6) NULL,
    [BracketToAmount] DECIMAL(18, 6) NULL,
    [BracketPercentage] DECIMAL(18, 6) NULL,
    [BracketFixedAmount] DECIMAL(18, 6) NULL,
    [PercentageGrowthFrom] DECIMAL(18, 6) NULL,
    [PercentageGrowthTo] DECIMAL(18, 6) NULL,
    CONSTRAINT [PK_RBTBracketDetail] PRIMARY KEY ([ID])
    );
END
GO

IF OBJECT_ID(N'dbo.RBTMasterRestrictInclude', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[RBTMasterRestrictInclude]
    (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [MasterHeaderID] INT NOT NULL,
    [RestrictBasedOnID] UNIQUEIDENTIFIER NOT NULL,
    [RestrictLinkField] NVARCHAR(MAX) NULL,
    CONSTRAINT [PK_RBTMasterRestrictInclude] PRIMARY KEY ([ID])
    );
END
GO

IF OBJECT_ID(N'dbo.RBTMasterRestrictExclude', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[RBTMasterRestrictExclude]
    (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [MasterHeaderID] INT NOT NULL,
    [RestrictLinkField] NVARCHAR(MAX) NULL,
    [RestrictBasedOnID] UNIQUEIDENTIFIER NOT NULL,
    CONSTRAINT [PK_RBTMasterRestrictExclude] PRIMARY KEY ([ID])
    );
END
GO

IF OBJECT_ID(N'dbo.RBTMasterAttachment', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[RBTMasterAttachment]
    (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [MasterHeaderID] INT NOT NULL,
    [AttachmentType] INT NOT NULL,
    [DateAdded] DATETIME NOT NULL,
    [AddedBy] NVARCHAR(255) NULL,
    [Note] NVARCHAR(MAX) NULL,
    [Attachment] VARBINARY(MAX) NULL,
    [AttachmentName] NVARCHAR(MAX) NULL,
    [Name] NVARCHAR(255) NULL,
    CONSTRAINT [PK_RBTMasterAttachment] PRIMARY KEY ([ID])
    );
END
GO

IF OBJECT_ID(N'dbo.RBTCalculation', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[RBTCalculation]
    (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [Description] NVARCHAR(MAX) NULL,
    [IsPosted] BIT NOT NULL,
    [PostedDate] DATETIME NULL,
    [PostedBy] NVARCHAR(255) NULL,
    [LastRunDate] DATETIME NULL,
    [TransactionStartMonth] DATETIME NOT NULL,
    [TransactionEndMonth] DATETIME NOT NULL,
    [Status] TINYINT NULL,
    [Message] NVARCHAR(MAX) NULL,
    [SetupID] INT NOT NULL,
    [IsScheduled] BIT NULL,
    [DeletedDate] DATETIME NULL,
    [DeletedBy] NVARCHAR(255) NULL,
    [AppVersion] NVARCHAR(50) NULL,
    CONSTRAINT [PK_RBTCalculation] PRIMARY KEY ([ID])
    );
END
GO

IF OBJECT_ID(N'dbo.RBTCalculationMasterHeader', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[RBTCalculationMasterHeader]
    (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [CalculationID] INT NOT NULL,
    [MasterHeaderID] INT NOT NULL,
    [Error] NVARCHAR(MAX) NULL,
    [TransactionAmount] DECIMAL(18, 6) NULL,
    [TransactionQuantity] DECIMAL(18, 6) NULL,
    [PercentageAmount] DECIMAL(18, 6) NULL,
    [FixedAmount] DECIMAL(18, 6) NULL,
    [TotalAmount] DECIMAL(18, 6) NULL,
    [IsPosted] BIT NULL,
    [IsZeroRow] BIT NULL,
    [PostedDate] DATETIME NULL,
    [PostedBy] NVARCHAR(255) NULL,
    [CurrentBracket] NVARCHAR(MAX) NULL,
    [PercentageOfBracket] DECIMAL(18, 6) NULL,
    [DistanceToNextBracket] DECIMAL(18, 6) NULL,
    [MinRebateOnNextBracket] DECIMAL(18, 6) NULL,
    [BasedOn] NVARCHAR(MAX) NULL,
    [NextBracket] NVARCHAR(MAX) NULL,
    [MaxRebateOnCurrentBracket] DECIMAL(18, 6) NULL,
    [ActualSpend] DECIMAL(18, 6) NULL,
    [CurrentRebateAmount] DECIMAL(18, 6) NULL,
    [DeletedDate] DATETIME NULL,
    [DeletedBy] NVARCHAR(255) NULL,
    [CumulativePeriodStart] DATETIME NULL,
    [CumulativePeriodEnd] DATETIME NULL,
    [IsLastPeriodInCalculation] BIT NULL,
    CONSTRAINT [PK_RBTCalculationMasterHeader] PRIMARY KEY ([ID])
    );
END
GO

IF OBJECT_ID(N'dbo.RBTCalculationLog', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[RBTCalculationLog]
    (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [CalculationID] INT NOT NULL,
    [DateTime] DATETIME NOT NULL,
    [Status] NVARCHAR(MAX) NULL,
    [MasterHeaderID] INT NULL,
    CONSTRAINT [PK_RBTCalculationLog] PRIMARY KEY ([ID])
    );
END
GO

IF OBJECT_ID(N'dbo.RBTUnpostedTransactions', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[RBTUnpostedTransactions]
    (
    [UnpostedID] INT IDENTITY(1,1) NOT NULL,
    [CalculationID] INT NOT NULL,
    [MasterID] INT NOT NULL,
    [MasterDetailID] INT NOT NULL,
    [BracketDetailID] INT NULL,
    [PercentageAmount] DECIMAL(18, 6) NULL,
    [FixedAmount] DECIMAL(18, 6) NULL,
    [TransactionAmount] DECIMAL(18, 6) NULL,
    [TransactionQTY] DECIMAL(18, 6) NULL,
    [TransactionDate] DATETIME NULL,
    [PayReceiveLinkField] NVARCHAR(MAX) NULL,
    [PayReceiveBasedOnID] UNIQUEIDENTIFIER NULL,
    [Retrospective] BIT NOT NULL,
    [ProRata] BIT NOT NULL,
    [RetrospectiveType] NVARCHAR(50) NULL,
    [RetrospectiveThreshold] DECIMAL(18, 6) NULL,
    [CumulativePeriodStart] DATETIME NULL,
    [CumulativePeriodEnd] DATETIME NULL,
    CONSTRAINT [PK_RBTUnpostedTransactions] PRIMARY KEY ([UnpostedID])
    );
END
GO

IF OBJECT_ID(N'dbo.RBTPostedTransactions', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[RBTPostedTransactions]
    (
    [PostedID] INT IDENTITY(1,1) NOT NULL,
    [CalculationID] INT NOT NULL,
    [MasterID] INT NOT NULL,
    [MasterDetailID] INT NOT NULL,
    [BracketDetailID] INT NULL,
    [PercentageAmount] DECIMAL(18, 6) NULL,
    [FixedAmount] DECIMAL(18, 6) NULL,
    [TransactionAmount] DECIMAL(18, 6) NULL,
    [TransactionQTY] DECIMAL(18, 6) NULL,
    [TransactionDate] DATETIME NULL,
    [PayReceiveLinkField] NVARCHAR(MAX) NULL,
    [PayReceiveBasedOnID] UNIQUEIDENTIFIER NULL,
    [Retrospective] BIT NOT NULL,
    [ProRata] BIT NOT NULL,
    [RetrospectiveType] NVARCHAR(50) NULL,
    [RetrospectiveThreshold] DECIMAL(18, 6) NULL,
    [CumulativePeriodStart] DATETIME NULL,
    [CumulativePeriodEnd] DATETIME NULL,
    CONSTRAINT [PK_RBTPostedTransactions] PRIMARY KEY ([PostedID])
    );
END
GO

IF OBJECT_ID(N'dbo.RBTAuditLog', N'U') IS NULL
BEGIN
    CREATE TABLE [dbo].[RBTAuditLog]
    (
    [AuditLogID] INT IDENTITY(1,1) NOT NULL,
    [CreatedAt] DATETIME NULL,
    [CreatedByUserID] INT NOT NULL,
    [RebateData] NVARCHAR(MAX) NULL,
    CONSTRAINT [PK_RBTAuditLog] PRIMARY KEY ([AuditLogID])
    );
END
GO

IF OBJECT_ID(N'dbo.FK_RBTScheduleDatabaseBuild_ScheduleID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTScheduleDatabaseBuild] ADD CONSTRAINT [FK_RBTScheduleDatabaseBuild_ScheduleID] FOREIGN KEY ([ScheduleID]) REFERENCES [dbo].[RBTSchedule] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTSetup_ScheduleID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTSetup] ADD CONSTRAINT [FK_RBTSetup_ScheduleID] FOREIGN KEY ([ScheduleID]) REFERENCES [dbo].[RBTSchedule] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTSetup_PayableCalculationBaseScalarID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTSetup] ADD CONSTRAINT [FK_RBTSetup_PayableCalculationBaseScalarID] FOREIGN KEY ([PayableCalculationBaseScalarID]) REFERENCES [dbo].[RBTMapping] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTSetup_PayableCalculationQTYScalarID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTSetup] ADD CONSTRAINT [FK_RBTSetup_PayableCalculationQTYScalarID] FOREIGN KEY ([PayableCalculationQTYScalarID]) REFERENCES [dbo].[RBTMapping] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTSetup_PayableCalculationStreamID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTSetup] ADD CONSTRAINT [FK_RBTSetup_PayableCalculationStreamID] FOREIGN KEY ([PayableCalculationStreamID]) REFERENCES [dbo].[RBTMapping] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTSetup_ReceivableCalculationBaseScalarID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTSetup] ADD CONSTRAINT [FK_RBTSetup_ReceivableCalculationBaseScalarID] FOREIGN KEY ([ReceivableCalculationBaseScalarID]) REFERENCES [dbo].[RBTMapping] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTSetup_ReceivableCalculationQTYScalarID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTSetup] ADD CONSTRAINT [FK_RBTSetup_ReceivableCalculationQTYScalarID] FOREIGN KEY ([ReceivableCalculationQTYScalarID]) REFERENCES [dbo].[RBTMapping] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTSetup_ReceivableCalculationStreamID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTSetup] ADD CONSTRAINT [FK_RBTSetup_ReceivableCalculationStreamID] FOREIGN KEY ([ReceivableCalculationStreamID]) REFERENCES [dbo].[RBTMapping] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTColorCoding_SetupID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTColorCoding] ADD CONSTRAINT [FK_RBTColorCoding_SetupID] FOREIGN KEY ([SetupID]) REFERENCES [dbo].[RBTSetup] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTGroup_SetupID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTGroup] ADD CONSTRAINT [FK_RBTGroup_SetupID] FOREIGN KEY ([SetupID]) REFERENCES [dbo].[RBTSetup] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTMasterHeader_SetupID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTMasterHeader] ADD CONSTRAINT [FK_RBTMasterHeader_SetupID] FOREIGN KEY ([SetupID]) REFERENCES [dbo].[RBTSetup] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTMasterHeader_CalculationBasedOnID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTMasterHeader] ADD CONSTRAINT [FK_RBTMasterHeader_CalculationBasedOnID] FOREIGN KEY ([CalculationBasedOnID]) REFERENCES [dbo].[RBTMapping] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTMasterHeader_AlternateBracketMasterHeaderID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTMasterHeader] ADD CONSTRAINT [FK_RBTMasterHeader_AlternateBracketMasterHeaderID] FOREIGN KEY ([AlternateBracketMasterHeaderID]) REFERENCES [dbo].[RBTMasterHeader] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTMasterHeaderGroup_MasterHeaderID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTMasterHeaderGroup] ADD CONSTRAINT [FK_RBTMasterHeaderGroup_MasterHeaderID] FOREIGN KEY ([MasterHeaderID]) REFERENCES [dbo].[RBTMasterHeader] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTMasterHeaderGroup_GroupID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTMasterHeaderGroup] ADD CONSTRAINT [FK_RBTMasterHeaderGroup_GroupID] FOREIGN KEY ([GroupID]) REFERENCES [dbo].[RBTGroup] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTMasterDetail_MasterHeaderID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTMasterDetail] ADD CONSTRAINT [FK_RBTMasterDetail_MasterHeaderID] FOREIGN KEY ([MasterHeaderID]) REFERENCES [dbo].[RBTMasterHeader] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTMasterDetail_BasedOnID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTMasterDetail] ADD CONSTRAINT [FK_RBTMasterDetail_BasedOnID] FOREIGN KEY ([BasedOnID]) REFERENCES [dbo].[RBTMapping] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTBracketHeader_MasterDetailID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTBracketHeader] ADD CONSTRAINT [FK_RBTBracketHeader_MasterDetailID] FOREIGN KEY ([MasterDetailID]) REFERENCES [dbo].[RBTMasterDetail] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTBracketHeader_BracketPeriodID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTBracketHeader] ADD CONSTRAINT [FK_RBTBracketHeader_BracketPeriodID] FOREIGN KEY ([BracketPeriodID]) REFERENCES [dbo].[RBTBracketPeriod] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTBracketHeader_CalculationMethodID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTBracketHeader] ADD CONSTRAINT [FK_RBTBracketHeader_CalculationMethodID] FOREIGN KEY ([CalculationMethodID]) REFERENCES [dbo].[RBTCalculationMethod] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTBracketHeader_BracketBasisID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTBracketHeader] ADD CONSTRAINT [FK_RBTBracketHeader_BracketBasisID] FOREIGN KEY ([BracketBasisID]) REFERENCES [dbo].[RBTMapping] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTBracketHeader_SeasonalCalendarID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTBracketHeader] ADD CONSTRAINT [FK_RBTBracketHeader_SeasonalCalendarID] FOREIGN KEY ([SeasonalCalendarID]) REFERENCES [dbo].[RBTSeasonalCalendar] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTBracketDetail_MasterDetailID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTBracketDetail] ADD CONSTRAINT [FK_RBTBracketDetail_MasterDetailID] FOREIGN KEY ([MasterDetailID]) REFERENCES [dbo].[RBTBracketHeader] ([MasterDetailID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTMasterRestrictInclude_MasterHeaderID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTMasterRestrictInclude] ADD CONSTRAINT [FK_RBTMasterRestrictInclude_MasterHeaderID] FOREIGN KEY ([MasterHeaderID]) REFERENCES [dbo].[RBTMasterHeader] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTMasterRestrictInclude_RestrictBasedOnID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTMasterRestrictInclude] ADD CONSTRAINT [FK_RBTMasterRestrictInclude_RestrictBasedOnID] FOREIGN KEY ([RestrictBasedOnID]) REFERENCES [dbo].[RBTMapping] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTMasterRestrictExclude_MasterHeaderID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTMasterRestrictExclude] ADD CONSTRAINT [FK_RBTMasterRestrictExclude_MasterHeaderID] FOREIGN KEY ([MasterHeaderID]) REFERENCES [dbo].[RBTMasterHeader] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTMasterRestrictExclude_RestrictBasedOnID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTMasterRestrictExclude] ADD CONSTRAINT [FK_RBTMasterRestrictExclude_RestrictBasedOnID] FOREIGN KEY ([RestrictBasedOnID]) REFERENCES [dbo].[RBTMapping] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTMasterAttachment_MasterHeaderID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTMasterAttachment] ADD CONSTRAINT [FK_RBTMasterAttachment_MasterHeaderID] FOREIGN KEY ([MasterHeaderID]) REFERENCES [dbo].[RBTMasterHeader] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTCalculation_SetupID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTCalculation] ADD CONSTRAINT [FK_RBTCalculation_SetupID] FOREIGN KEY ([SetupID]) REFERENCES [dbo].[RBTSetup] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTCalculationMasterHeader_CalculationID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTCalculationMasterHeader] ADD CONSTRAINT [FK_RBTCalculationMasterHeader_CalculationID] FOREIGN KEY ([CalculationID]) REFERENCES [dbo].[RBTCalculation] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTCalculationMasterHeader_MasterHeaderID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTCalculationMasterHeader] ADD CONSTRAINT [FK_RBTCalculationMasterHeader_MasterHeaderID] FOREIGN KEY ([MasterHeaderID]) REFERENCES [dbo].[RBTMasterHeader] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTCalculationLog_CalculationID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTCalculationLog] ADD CONSTRAINT [FK_RBTCalculationLog_CalculationID] FOREIGN KEY ([CalculationID]) REFERENCES [dbo].[RBTCalculation] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTCalculationLog_MasterHeaderID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTCalculationLog] ADD CONSTRAINT [FK_RBTCalculationLog_MasterHeaderID] FOREIGN KEY ([MasterHeaderID]) REFERENCES [dbo].[RBTMasterHeader] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTUnpostedTransactions_CalculationID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTUnpostedTransactions] ADD CONSTRAINT [FK_RBTUnpostedTransactions_CalculationID] FOREIGN KEY ([CalculationID]) REFERENCES [dbo].[RBTCalculation] ([ID]);
GO

IF OBJECT_ID(N'dbo.FK_RBTPostedTransactions_CalculationID', N'F') IS NULL
    ALTER TABLE [dbo].[RBTPostedTransactions] ADD CONSTRAINT [FK_RBTPostedTransactions_CalculationID] FOREIGN KEY ([CalculationID]) REFERENCES [dbo].[RBTCalculation] ([ID]);
GO

-- Lookup rows: bracket periods (CumulativePeriodType) and calculation methods (BracketCalculationMethod).
IF NOT EXISTS (SELECT 1 FROM [dbo].[RBTBracketPeriod] WHERE [ID] = 1) INSERT INTO [dbo].[RBTBracketPeriod] ([ID], [Name]) VALUES (1, N'CalculationPeriod');
IF NOT EXISTS (SELECT 1 FROM [dbo].[RBTBracketPeriod] WHERE [ID] = 2) INSERT INTO [dbo].[RBTBracketPeriod] ([ID], [Name]) VALUES (2, N'Year');
IF NOT EXISTS (SELECT 1 FROM [dbo].[RBTBracketPeriod] WHERE [ID] = 3) INSERT INTO [dbo].[RBTBracketPeriod] ([ID], [Name]) VALUES (3, N'Quarter');
IF NOT EXISTS (SELECT 1 FROM [dbo].[RBTBracketPeriod] WHERE [ID] = 4) INSERT INTO [dbo].[RBTBracketPeriod] ([ID], [Name]) VALUES (4, N'ActualYear');
IF NOT EXISTS (SELECT 1 FROM [dbo].[RBTCalculationMethod] WHERE [ID] = 1) INSERT INTO [dbo].[RBTCalculationMethod] ([ID], [Name]) VALUES (1, N'Percentage');
IF NOT EXISTS (SELECT 1 FROM [dbo].[RBTCalculationMethod] WHERE [ID] = 2) INSERT INTO [dbo].[RBTCalculationMethod] ([ID], [Name]) VALUES (2, N'FixedAmount');
IF NOT EXISTS (SELECT 1 FROM [dbo].[RBTCalculationMethod] WHERE [ID] = 3) INSERT INTO [dbo].[RBTCalculationMethod] ([ID], [Name]) VALUES (3, N'FixedAmountPlusPercentage');
IF NOT EXISTS (SELECT 1 FROM [dbo].[RBTCalculationMethod] WHERE [ID] = 4) INSERT INTO [dbo].[RBTCalculationMethod] ([ID], [Name]) VALUES (4, N'FixedValue');
IF NOT EXISTS (SELECT 1 FROM [dbo].[RBTCalculationMethod] WHERE [ID] = 5) INSERT INTO [dbo].[RBTCalculationMethod] ([ID], [Name]) VALUES (5, N'Tiered');
IF NOT EXISTS (SELECT 1 FROM [dbo].[RBTCalculationMethod] WHERE [ID] = 6) INSERT INTO [dbo].[RBTCalculationMethod] ([ID], [Name]) VALUES (6, N'AsProgressive');
GO
