-- Financial statements tables (schema fs) of the master database, as FSEntities maps them (EF6 code first,
-- with FSEntities' initializer turned off, so the schema is created by this script).
IF SCHEMA_ID(N'fs') IS NULL EXEC(N'CREATE SCHEMA [fs]');
GO

IF OBJECT_ID(N'[fs].[Statement]') IS NULL
CREATE TABLE [fs].[Statement] (
    [ID] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_fs_Statement] PRIMARY KEY,
    [DatabaseID] INT NOT NULL,
    [GlobalID] UNIQUEIDENTIFIER NOT NULL,
    [IsDefault] BIT NOT NULL,
    [IsDeleted] BIT NOT NULL CONSTRAINT [DF_fs_Statement_IsDeleted] DEFAULT (0),
    [IsEnabled] BIT NOT NULL CONSTRAINT [DF_fs_Statement_IsEnabled] DEFAULT (1),
    [Name] NVARCHAR(50) NOT NULL,
    [TopLevelDimension] NVARCHAR(50) NOT NULL,
    [TopLevelDimensionGlobalID] UNIQUEIDENTIFIER NOT NULL,
    [Type] NVARCHAR(32) NOT NULL,
    [UsesExistingTLD] BIT NOT NULL CONSTRAINT [DF_fs_Statement_UsesExistingTLD] DEFAULT (0)
);
GO

IF OBJECT_ID(N'[fs].[StatementDetail]') IS NULL
CREATE TABLE [fs].[StatementDetail] (
    [ID] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_fs_StatementDetail] PRIMARY KEY,
    [StatementID] INT NOT NULL CONSTRAINT [FK_fs_StatementDetail_Statement] REFERENCES [fs].[Statement] ([ID]) ON DELETE CASCADE,
    [Expression] NVARCHAR(256) NULL,
    [Format] NVARCHAR(30) NULL,
    [Identifier] NVARCHAR(32) NOT NULL,
    [IsRevenue] BIT NOT NULL,
    [IsSignFlipped] BIT NOT NULL,
    [LowerIsBetter] BIT NOT NULL,
    [IsEquity] BIT NOT NULL CONSTRAINT [DF_fs_StatementDetail_IsEquity] DEFAULT (0),
    [IsHidden] BIT NOT NULL CONSTRAINT [DF_fs_StatementDetail_IsHidden] DEFAULT (0),
    [Name] NVARCHAR(100) NOT NULL,
    [Sequence] INT NOT NULL,
    [Type] NVARCHAR(32) NOT NULL
);
GO

IF OBJECT_ID(N'[fs].[StatementLayout]') IS NULL
CREATE TABLE [fs].[StatementLayout] (
    [ID] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_fs_StatementLayout] PRIMARY KEY,
    [DatabaseID] INT NULL,
    [Name] NVARCHAR(50) NOT NULL,
    [Columns] NVARCHAR(MAX) NULL,
    [View] NVARCHAR(MAX) NULL,
    [StatementType] NVARCHAR(50) NULL,
    [Version] INT NOT NULL CONSTRAINT [DF_fs_StatementLayout_Version] DEFAULT (0)
);
GO

IF OBJECT_ID(N'[fs].[CustomSortOrder]') IS NULL
CREATE TABLE [fs].[CustomSortOrder] (
    [ID] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_fs_CustomSortOrder] PRIMARY KEY,
    [StatementID] INT NOT NULL,
    [DimensionName] NVARCHAR(MAX) NULL,
    [SortOrder] NVARCHAR(MAX) NULL
);
GO

IF OBJECT_ID(N'[fs].[BudgetMapping]') IS NULL
CREATE TABLE [fs].[BudgetMapping] (
    [ID] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_fs_BudgetMapping] PRIMARY KEY,
    [DatabaseID] INT NOT NULL,
    [Name] NVARCHAR(50) NOT NULL,
    [ProfitAndLossStream] NVARCHAR(50) NOT NULL,
    [BalanceSheetStream] NVARCHAR(50) NOT NULL
);
GO

IF OBJECT_ID(N'[fs].[BudgetMappingStatisticalStream]') IS NULL
CREATE TABLE [fs].[BudgetMappingStatisticalStream] (
    [ID] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_fs_BudgetMappingStatisticalStream] PRIMARY KEY,
    [BudgetMappingID] INT NOT NULL CONSTRAINT [FK_fs_BudgetMappingStatisticalStream_BudgetMapping] REFERENCES [fs].[BudgetMapping] ([ID]) ON DELETE CASCADE,
    [StatisticalStream] NVARCHAR(50) NOT NULL,
    [StatisticalVarianceStream] NVARCHAR(50) NOT NULL
);
GO

IF OBJECT_ID(N'[fs].[FinancialYearBand]') IS NULL
CREATE TABLE [fs].[FinancialYearBand] (
    [ID] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_fs_FinancialYearBand] PRIMARY KEY,
    [DatabaseID] INT NOT NULL,
    [EndAt] DATETIME NOT NULL
);
GO

IF OBJECT_ID(N'[fs].[FinancialCurrency]') IS NULL
CREATE TABLE [fs].[FinancialCurrency] (
    [ID] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_fs_FinancialCurrency] PRIMARY KEY,
    [DatabaseID] INT NOT NULL,
    [ReportingMeasure] NVARCHAR(MAX) NULL,
    [ReportingCurrency] NVARCHAR(MAX) NULL,
    [LocalMeasure] NVARCHAR(MAX) NULL,
    [LocalDimension] NVARCHAR(MAX) NULL,
    [DimensionEntityCurrencies] NVARCHAR(MAX) NULL,
    [TranslationReserveCode] NVARCHAR(MAX) NULL
);
GO

IF OBJECT_ID(N'[fs].[ExchangeRate]') IS NULL
CREATE TABLE [fs].[ExchangeRate] (
    [ID] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_fs_ExchangeRate] PRIMARY KEY,
    [Date] DATETIME NOT NULL,
    [FromCurrency] NVARCHAR(MAX) NULL,
    [ToCurrency] NVARCHAR(MAX) NULL,
    [Rate] DECIMAL(18,6) NOT NULL
);
GO

IF OBJECT_ID(N'[fs].[RetainedEarning]') IS NULL
CREATE TABLE [fs].[RetainedEarning] (
    [ID] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_fs_RetainedEarning] PRIMARY KEY,
    [DatabaseID] INT NOT NULL,
    [Dimension] NVARCHAR(MAX) NULL
);
GO

IF OBJECT_ID(N'[fs].[RetainedEarningMapping]') IS NULL
CREATE TABLE [fs].[RetainedEarningMapping] (
    [ID] INT IDENTITY(1,1) NOT NULL CONSTRAINT [PK_fs_RetainedEarningMapping] PRIMARY KEY,
    [RetainedEarningID] INT NOT NULL CONSTRAINT [FK_fs_RetainedEarningMapping_RetainedEarning] REFERENCES [fs].[RetainedEarning] ([ID]) ON DELETE CASCADE,
    [Entity] NVARCHAR(MAX) NULL,
    [AccountCode] NVARCHAR(MAX) NULL
);
GO
