-- Dorlavex cloud database: the tables the cloud entity model (Dorlavex.Cloud.Entities) reads and writes.

CREATE TABLE [dbo].[Region] (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [Name] NVARCHAR(255) NULL,
    CONSTRAINT [PK_Region] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[SqlServer] (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [Name] NVARCHAR(255) NULL,
    [RegionID] INT NULL,
    [Server] NVARCHAR(255) NULL,
    [Username] NVARCHAR(255) NULL,
    [Password] NVARCHAR(255) NULL,
    CONSTRAINT [PK_SqlServer] PRIMARY KEY ([ID]),
    CONSTRAINT [FK_SqlServer_RegionID] FOREIGN KEY ([RegionID]) REFERENCES [dbo].[Region] ([ID])
);
GO

CREATE TABLE [dbo].[Organisation] (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [OrganisationUUID] UNIQUEIDENTIFIER NOT NULL,
    [CustomerUUID] UNIQUEIDENTIFIER NULL,
    [PartnerUUID] UNIQUEIDENTIFIER NULL,
    [Name] NVARCHAR(255) NULL,
    [Subdomain] NVARCHAR(255) NULL,
    [GroupID] INT NULL,
    [RegionID] INT NULL,
    [SqlServerID] INT NULL,
    [MasterDatabase] NVARCHAR(255) NULL,
    [CRMDatabase] NVARCHAR(255) NULL,
    [SyncDatabase] NVARCHAR(255) NULL,
    [RebatesDatabase] NVARCHAR(255) NULL,
    [UserName] NVARCHAR(255) NULL,
    [Password] NVARCHAR(255) NULL,
    [DorlavexPassword] NVARCHAR(255) NULL,
    [IsDisabled] BIT NOT NULL,
    [IsFrozen] BIT NOT NULL,
    [IsLocked] BIT NOT NULL,
    [IsBillable] BIT NULL,
    [HubSpotID] NVARCHAR(255) NULL,
    [Version] NVARCHAR(255) NULL,
    [LicenceBudgetingAndForecasting] BIT NOT NULL,
    [LicenceCount] INT NULL,
    [LicenceCRMCount] INT NULL,
    [LicenceFinancialStatements] BIT NOT NULL,
    [LicenceRebatesCount] INT NULL,
    [LicenceViewerCount] INT NULL,
    [TrialStart] DATETIME2 NULL,
    [TrialEnd] DATETIME2 NULL,
    [TrialName] NVARCHAR(255) NULL,
    [TrialURL] NVARCHAR(255) NULL,
    [BackupSuccessful] BIT NULL,
    [RollbackSuccessful] BIT NULL,
    [UpgradeSuccessful] BIT NULL,
    [CreatedByUserName] NVARCHAR(255) NULL,
    [CreatedOn] DATETIME2 NULL,
    [ModifiedByUserName] NVARCHAR(255) NULL,
    [ModifiedOn] DATETIME2 NULL,
    [DeletedByUserName] NVARCHAR(255) NULL,
    [DeletedOn] DATETIME2 NULL,
    [IsDeleted] BIT NOT NULL,
    CONSTRAINT [PK_Organisation] PRIMARY KEY ([ID]),
    CONSTRAINT [FK_Organisation_RegionID] FOREIGN KEY ([RegionID]) REFERENCES [dbo].[Region] ([ID]),
    CONSTRAINT [FK_Organisation_SqlServerID] FOREIGN KEY ([SqlServerID]) REFERENCES [dbo].[SqlServer] ([ID])
);
GO

CREATE TABLE [dbo].[Profile] (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [IsUserProfile] BIT NOT NULL,
    [Name] NVARCHAR(255) NULL,
    CONSTRAINT [PK_Profile] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[ProfileSetting] (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [Name] NVARCHAR(255) NULL,
    [ProfileID] INT NOT NULL,
    [Value] BIT NOT NULL,
    CONSTRAINT [PK_ProfileSetting] PRIMARY KEY ([ID]),
    CONSTRAINT [FK_ProfileSetting_ProfileID] FOREIGN KEY ([ProfileID]) REFERENCES [dbo].[Profile] ([ID])
);
GO

CREATE TABLE [dbo].[User] (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [UserName] NVARCHAR(255) NULL,
    [Name] NVARCHAR(255) NULL,
    [Email] NVARCHAR(255) NULL,
    [Phone] NVARCHAR(255) NULL,
    [Language] NVARCHAR(255) NULL,
    [Timezone] NVARCHAR(255) NULL,
    [ProfileID] INT NULL,
    [IsSSOAuthenticated] BIT NOT NULL,
    [HashedPassword] NVARCHAR(MAX) NULL,
    [Salt] NVARCHAR(MAX) NULL,
    [HashScheme] NVARCHAR(255) NULL,
    [LastLogin] DATETIME2 NULL,
    CONSTRAINT [PK_User] PRIMARY KEY ([ID]),
    CONSTRAINT [FK_User_ProfileID] FOREIGN KEY ([ProfileID]) REFERENCES [dbo].[Profile] ([ID])
);
GO

CREATE TABLE [dbo].[Group] (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [Name] NVARCHAR(255) NULL,
    CONSTRAINT [PK_Group] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[UserGroup] (
    [UserID] INT NOT NULL,
    [GroupID] INT NOT NULL,
    CONSTRAINT [PK_UserGroup] PRIMARY KEY ([UserID], [GroupID]),
    CONSTRAINT [FK_UserGroup_User] FOREIGN KEY ([UserID]) REFERENCES [dbo].[User] ([ID]) ON DELETE CASCADE,
    CONSTRAINT [FK_UserGroup_Group] FOREIGN KEY ([GroupID]) REFERENCES [dbo].[Group] ([ID]) ON DELETE CASCADE
);
GO

CREATE TABLE [dbo].[Setting] (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [Name] NVARCHAR(255) NULL,
    [OrganisationID] INT NULL,
    [UserID] INT NULL,
    [Value] NVARCHAR(MAX) NULL,
    CONSTRAINT [PK_Setting] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[Log] (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [Component] NVARCHAR(255) NULL,
    [Detail] NVARCHAR(MAX) NULL,
    [Moment] DATETIME2 NOT NULL,
    [OrganisationID] INT NULL,
    [Subdomain] NVARCHAR(255) NULL,
    [Type] NVARCHAR(255) NULL,
    [Username] NVARCHAR(255) NULL,
    CONSTRAINT [PK_Log] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[Licence] (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [CreatedByID] INT NULL,
    [CreatedOn] DATETIME2 NOT NULL,
    [LicenceBudgetingAndForecasting] BIT NOT NULL,
    [LicenceCount] INT NOT NULL,
    [LicenceCRMCount] INT NULL,
    [LicenceFinancialStatements] BIT NOT NULL,
    [LicenceKey] NVARCHAR(MAX) NULL,
    [LicenceName] NVARCHAR(255) NULL,
    [LicenceRebatesCount] INT NULL,
    [LicenceViewerCount] INT NULL,
    CONSTRAINT [PK_Licence] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[Account] (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [LicenceName] NVARCHAR(255) NULL,
    [LicenceCount] INT NOT NULL,
    [LicenceKey] NVARCHAR(MAX) NULL,
    [Version] NVARCHAR(255) NULL,
    [IsLDAPConfigured] BIT NULL,
    [IsCRMConfigured] BIT NULL,
    [IsRebatesConfigured] BIT NULL,
    [HasSyncScripts] BIT NOT NULL,
    [LicenceViewerCount] INT NULL,
    [LicenceCRMCount] INT NULL,
    [LicenceRebatesCount] INT NULL,
    [UsedCRMLicences] INT NULL,
    [UsedFullLicences] INT NULL,
    [UsedRebatesLicences] INT NULL,
    [UsedViewerLicences] INT NULL,
    [DebtorID] NVARCHAR(255) NULL,
    [SQLServerName] NVARCHAR(255) NULL,
    [SQLServerInstanceName] NVARCHAR(255) NULL,
    [SQLServerVersion] NVARCHAR(255) NULL,
    [SQLServerEdition] NVARCHAR(255) NULL,
    [IsMT] BIT NOT NULL,
    [CRMID] NVARCHAR(255) NULL,
    [OrganisationID] INT NULL,
    [LicenceFinancialStatements] BIT NOT NULL,
    [CreatedOn] DATETIME2 NULL,
    [ModifiedOn] DATETIME2 NULL,
    [DeletedOn] DATETIME2 NULL,
    CONSTRAINT [PK_Account] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[Contact] (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [AccountID] INT NOT NULL,
    [OrgUserID] INT NOT NULL,
    [CRMLicence] BIT NULL,
    [Language] NVARCHAR(255) NULL,
    [NotifyBuildFailures] BIT NULL,
    [NotifySyncFailures] BIT NULL,
    [DorlavexLicence] NVARCHAR(255) NULL,
    [Profile] NVARCHAR(255) NULL,
    [RebatesLicence] BIT NULL,
    [Timezone] NVARCHAR(255) NULL,
    CONSTRAINT [PK_Contact] PRIMARY KEY ([ID]),
    CONSTRAINT [FK_Contact_AccountID] FOREIGN KEY ([AccountID]) REFERENCES [dbo].[Account] ([ID])
);
GO

CREATE TABLE [dbo].[Database] (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [AccountID] INT NOT NULL,
    [DatabaseType] NVARCHAR(255) NULL,
    [IndexType] NVARCHAR(255) NULL,
    [IsAvailable] BIT NOT NULL,
    [IsVacuum] BIT NOT NULL,
    [LastBuilt] DATETIME2 NULL,
    [MaxDate] DATETIME2 NULL,
    [MinDate] DATETIME2 NULL,
    [Name] NVARCHAR(255) NULL,
    [Size] INT NOT NULL,
    [SwapMethod] NVARCHAR(255) NULL,
    [Title] NVARCHAR(255) NULL,
    [TransactionCount] INT NOT NULL,
    [Version] NVARCHAR(255) NULL,
    CONSTRAINT [PK_Database] PRIMARY KEY ([ID]),
    CONSTRAINT [FK_Database_AccountID] FOREIGN KEY ([AccountID]) REFERENCES [dbo].[Account] ([ID])
);
GO

CREATE TABLE [dbo].[Build] (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [DatabaseID] INT NOT NULL,
    [HasError] BIT NOT NULL,
    [Start] DATETIME2 NOT NULL,
    [End] DATETIME2 NOT NULL,
    [Time] INT NOT NULL,
    [Size] INT NOT NULL,
    [Error] NVARCHAR(MAX) NULL,
    [HasDataWarnings] BIT NOT NULL,
    [FirstStreamMaxDate] DATETIME2 NULL,
    CONSTRAINT [PK_Build] PRIMARY KEY ([ID]),
    CONSTRAINT [FK_Build_DatabaseID] FOREIGN KEY ([DatabaseID]) REFERENCES [dbo].[Database] ([ID])
);
GO

CREATE TABLE [dbo].[DatabaseUsage] (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [ContactID] INT NOT NULL,
    [DatabaseID] INT NOT NULL,
    [Count] INT NOT NULL,
    [GeocodeCount] INT NOT NULL,
    [MapCount] INT NOT NULL,
    [Moment] DATETIME2 NOT NULL,
    CONSTRAINT [PK_DatabaseUsage] PRIMARY KEY ([ID])
);
GO

CREATE TABLE [dbo].[Dashboard] (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [AccountID] INT NOT NULL,
    [PerAccountID] INT NOT NULL,
    [IsExternal] BIT NOT NULL,
    [Name] NVARCHAR(255) NULL,
    [OwnerContactID] INT NULL,
    CONSTRAINT [PK_Dashboard] PRIMARY KEY ([ID]),
    CONSTRAINT [FK_Dashboard_AccountID] FOREIGN KEY ([AccountID]) REFERENCES [dbo].[Account] ([ID])
);
GO

CREATE TABLE [dbo].[DashboardUsage] (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [ContactID] INT NULL,
    [DashboardID] INT NOT NULL,
    [Count] INT NOT NULL,
    [Moment] DATETIME2 NOT NULL,
    CONSTRAINT [PK_DashboardUsage] PRIMARY KEY ([ID]),
    CONSTRAINT [FK_DashboardUsage_DashboardID] FOREIGN KEY ([DashboardID]) REFERENCES [dbo].[Dashboard] ([ID])
);
GO

CREATE TABLE [dbo].[Metric] (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [AccountID] INT NOT NULL,
    [ContactID] INT NULL,
    [Count] INT NOT NULL,
    [Detail] NVARCHAR(MAX) NULL,
    [Group] NVARCHAR(255) NULL,
    [Moment] DATETIME2 NOT NULL,
    [Name] NVARCHAR(255) NULL,
    [Product] NVARCHAR(255) NULL,
    CONSTRAINT [PK_Metric] PRIMARY KEY ([ID]),
    CONSTRAINT [FK_Metric_AccountID] FOREIGN KEY ([AccountID]) REFERENCES [dbo].[Account] ([ID])
);
GO

CREATE TABLE [dbo].[Solution] (
    [ID] INT IDENTITY(1,1) NOT NULL,
    [Name] NVARCHAR(255) NULL,
    [Description] NVARCHAR(MAX) NULL,
    [Json] NVARCHAR(MAX) NULL,
    [ModifiedByID] INT NULL,
    [ModifiedOn] DATETIME2 NOT NULL,
    CONSTRAINT [PK_Solution] PRIMARY KEY ([ID])
);
GO

CREATE UNIQUE INDEX [IX_User_UserName] ON [dbo].[User] ([UserName]);
GO
