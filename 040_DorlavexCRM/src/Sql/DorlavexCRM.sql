/**********************************************************************************
	This script is designed to be called in the context of the Dorlavex.CRM database, specifically
	to create missing CRM database tables and records and update existing database tables and columns.

	It is designed to be safe and can be run multiple times.  It always checks for existing database objects.  The script will not alter
	any data if the CRM database already exists.

	This script is generally divided into three distinct sections:
	- Table definitions
	- Keys
	- Records (the lookup rows the CRM needs)

	CRMContext.CreateOrUpdateCRMDatabase replaces the name DorlavexCRM with the organisation's CRM
	database name before it runs the batches below on a connection to the server.
**********************************************************************************/

if db_id(N'DorlavexCRM') is null
	create database [DorlavexCRM];
GO

use [DorlavexCRM];
GO

/**********************************************************************************
	Table definitions
**********************************************************************************/

if object_id(N'[dbo].[Contact_ContactMethod]', N'U') is null
create table [dbo].[Contact_ContactMethod]
(
	[ID] int identity(1,1) not null constraint [PK_Contact_ContactMethod] primary key,
	[Name] nvarchar(50) not null
);
GO

if object_id(N'[dbo].[Contact_JobTitle]', N'U') is null
create table [dbo].[Contact_JobTitle]
(
	[ID] int identity(1,1) not null constraint [PK_Contact_JobTitle] primary key,
	[Name] nvarchar(50) not null
);
GO

if object_id(N'[dbo].[Contact_PaymentStatus]', N'U') is null
create table [dbo].[Contact_PaymentStatus]
(
	[ID] int identity(1,1) not null constraint [PK_Contact_PaymentStatus] primary key,
	[Name] nvarchar(50) not null
);
GO

-- Accounts, contacts and leads, told apart by [Type]. A contact's account is the row named by
-- [ParentID]. An account's location is held in [Office].
if object_id(N'[dbo].[Contact]', N'U') is null
create table [dbo].[Contact]
(
	[ID] int identity(1,1) not null constraint [PK_Contact] primary key,
	[Type] nvarchar(32) not null,
	[ParentID] int null,
	[Name] nvarchar(320) not null,
	[Number] nvarchar(320) null,
	[Office] nvarchar(320) null,
	[PaymentStatusID] int null,
	[Company] nvarchar(320) null,
	[Prefix] nvarchar(320) null,
	[FirstName] nvarchar(320) null,
	[MiddleName] nvarchar(320) null,
	[LastName] nvarchar(320) null,
	[JobTitleID] int null,
	[IsPrimary] bit not null constraint [DF_Contact_IsPrimary] default 0,
	[Street] nvarchar(320) null,
	[City] nvarchar(320) null,
	[State] nvarchar(320) null,
	[Postcode] nvarchar(320) null,
	[Country] nvarchar(320) null,
	[MailStreet] nvarchar(320) null,
	[MailCity] nvarchar(320) null,
	[MailState] nvarchar(320) null,
	[MailPostcode] nvarchar(320) null,
	[MailCountry] nvarchar(320) null,
	[Phone] nvarchar(320) null,
	[Mobile] nvarchar(320) null,
	[Fax] nvarchar(320) null,
	[Email] nvarchar(320) null,
	[Website] nvarchar(320) null,
	[ContactMethodID] int null,
	[OwnerID] int null,
	[IsActive] bit not null constraint [DF_Contact_IsActive] default 1,
	[IsDeleted] bit not null constraint [DF_Contact_IsDeleted] default 0,
	[CreatedByID] int not null,
	[CreatedOn] datetime not null,
	[ModifiedByID] int not null,
	[ModifiedOn] datetime not null
);
GO

if not exists (select 1 from sys.indexes where [name] = N'IX_Contact_Type' and [object_id] = object_id(N'[dbo].[Contact]'))
	create index [IX_Contact_Type] on [dbo].[Contact] ([Type], [IsDeleted]);
GO

if not exists (select 1 from sys.indexes where [name] = N'IX_Contact_ParentID' and [object_id] = object_id(N'[dbo].[Contact]'))
	create index [IX_Contact_ParentID] on [dbo].[Contact] ([ParentID]);
GO

if not exists (select 1 from sys.indexes where [name] = N'IX_Contact_Number' and [object_id] = object_id(N'[dbo].[Contact]'))
	create index [IX_Contact_Number] on [dbo].[Contact] ([Number]);
GO

if object_id(N'[dbo].[Campaign]', N'U') is null
create table [dbo].[Campaign]
(
	[ID] int identity(1,1) not null constraint [PK_Campaign] primary key,
	[Name] nvarchar(320) not null,
	[OwnerID] int null,
	[CreatedByID] int not null,
	[CreatedOn] datetime not null,
	[ModifiedByID] int not null,
	[ModifiedOn] datetime not null
);
GO

if object_id(N'[dbo].[Activity_Type]', N'U') is null
create table [dbo].[Activity_Type]
(
	[ID] int identity(1,1) not null constraint [PK_Activity_Type] primary key,
	[Name] nvarchar(50) not null,
	[Icon] nvarchar(50) not null
);
GO

if object_id(N'[dbo].[Activity_Status]', N'U') is null
create table [dbo].[Activity_Status]
(
	[ID] int identity(1,1) not null constraint [PK_Activity_Status] primary key,
	[Name] nvarchar(50) not null,
	[IsDefault] bit not null constraint [DF_Activity_Status_IsDefault] default 0,
	[IsResolved] bit not null constraint [DF_Activity_Status_IsResolved] default 0
);
GO

if object_id(N'[dbo].[Activity_CallType]', N'U') is null
create table [dbo].[Activity_CallType]
(
	[ID] int identity(1,1) not null constraint [PK_Activity_CallType] primary key,
	[Name] nvarchar(50) not null
);
GO

-- [ParentID] names the account, contact or lead the activity belongs to.
if object_id(N'[dbo].[Activity]', N'U') is null
create table [dbo].[Activity]
(
	[ID] int identity(1,1) not null constraint [PK_Activity] primary key,
	[TypeID] int not null,
	[StatusID] int null,
	[CallTypeID] int null,
	[CampaignID] int null,
	[ParentID] int null,
	[OwnerID] int not null,
	[Subject] nvarchar(320) not null,
	[Description] nvarchar(max) null,
	[Location] nvarchar(320) null,
	[Date] datetime not null,
	[Start] datetime null,
	[End] datetime null,
	[Duration] int not null constraint [DF_Activity_Duration] default 0,
	[EmailID] nvarchar(max) null,
	[EmailFrom] nvarchar(320) null,
	[EmailTo] nvarchar(max) null,
	[EmailCC] nvarchar(max) null,
	[EmailHTML] bit not null constraint [DF_Activity_EmailHTML] default 0,
	[IsDeleted] bit not null constraint [DF_Activity_IsDeleted] default 0,
	[CreatedByID] int not null,
	[CreatedOn] datetime not null,
	[ModifiedByID] int not null,
	[ModifiedOn] datetime not null
);
GO

if not exists (select 1 from sys.indexes where [name] = N'IX_Activity_ParentID' and [object_id] = object_id(N'[dbo].[Activity]'))
	create index [IX_Activity_ParentID] on [dbo].[Activity] ([ParentID]);
GO

if object_id(N'[dbo].[Attachment]', N'U') is null
create table [dbo].[Attachment]
(
	[ID] int identity(1,1) not null constraint [PK_Attachment] primary key,
	[ActivityID] int not null,
	[Name] nvarchar(320) not null,
	[FileName] nvarchar(320) not null,
	[Extension] nvarchar(320) not null,
	[Data] varbinary(max) null,
	[CreatedByID] int not null,
	[CreatedOn] datetime not null,
	[ModifiedByID] int not null,
	[ModifiedOn] datetime not null
);
GO

if object_id(N'[dbo].[Attendee]', N'U') is null
create table [dbo].[Attendee]
(
	[ID] int identity(1,1) not null constraint [PK_Attendee] primary key,
	[ActivityID] int not null,
	[ContactID] int null,
	[UserID] int null,
	[Name] nvarchar(320) null,
	[Email] nvarchar(320) null
);
GO

-- Custom tables: each row describes one table [TableName] (Custom_<ID>) whose rows hang off an
-- entity of type [RelatedEntity] through the column [RelatedIDColumn].
if object_id(N'[dbo].[CustomTable]', N'U') is null
create table [dbo].[CustomTable]
(
	[ID] int identity(1,1) not null constraint [PK_CustomTable] primary key,
	[Title] nvarchar(50) not null,
	[Description] nvarchar(250) null,
	[RelatedEntity] nvarchar(50) not null,
	[Type] nvarchar(32) not null,
	[IsEditable] bit not null constraint [DF_CustomTable_IsEditable] default 1,
	[TableName] nvarchar(100) not null,
	[RelatedIDColumn] nvarchar(50) not null
);
GO

-- Custom columns: each row describes the column [ColumnName] (Field_<ID>) of the custom table [TableID].
if object_id(N'[dbo].[CustomColumn]', N'U') is null
create table [dbo].[CustomColumn]
(
	[ID] int identity(1,1) not null constraint [PK_CustomColumn] primary key,
	[TableID] int not null,
	[Title] nvarchar(50) null,
	[Group] nvarchar(50) null,
	[Type] nvarchar(50) null,
	[ColumnName] nvarchar(128) not null,
	[IsRequired] bit not null constraint [DF_CustomColumn_IsRequired] default 0,
	[IsVisible] bit not null constraint [DF_CustomColumn_IsVisible] default 1,
	[Lookup] nvarchar(max) null
);
GO

if object_id(N'[dbo].[MappedItem]', N'U') is null
create table [dbo].[MappedItem]
(
	[ID] int identity(1,1) not null constraint [PK_MappedItem] primary key,
	[Type] nvarchar(32) not null,
	[SyncSource] nvarchar(256) not null,
	[SyncItem] nvarchar(256) not null,
	[Sequence] int not null,
	[ModifiedByID] int not null,
	[ModifiedOn] datetime not null
);
GO

if object_id(N'[dbo].[PropertyMapping]', N'U') is null
create table [dbo].[PropertyMapping]
(
	[ID] int identity(1,1) not null constraint [PK_PropertyMapping] primary key,
	[MappedItemID] int not null,
	[SyncItemSourceProperty] nvarchar(256) not null,
	[TargetProperty] nvarchar(128) null,
	[CustomFieldID] int null
);
GO

if object_id(N'[dbo].[UserMapping]', N'U') is null
create table [dbo].[UserMapping]
(
	[ID] int identity(1,1) not null constraint [PK_UserMapping] primary key,
	[MappedItemID] int not null,
	[SyncItemLinkingCode] nvarchar(256) null,
	[Type] nvarchar(32) not null,
	[UserID] int not null
);
GO

if object_id(N'[dbo].[Update]', N'U') is null
create table [dbo].[Update]
(
	[ID] int identity(1,1) not null constraint [PK_Update] primary key,
	[JobID] nvarchar(50) null,
	[Type] nvarchar(100) not null,
	[Status] nvarchar(100) not null,
	[ScheduleJSON] nvarchar(max) null,
	[NextRun] datetime null,
	[ModifiedByID] int not null,
	[ModifiedOn] datetime not null
);
GO

if object_id(N'[dbo].[LogUpdate]', N'U') is null
create table [dbo].[LogUpdate]
(
	[ID] int identity(1,1) not null constraint [PK_LogUpdate] primary key,
	[UpdateID] int not null,
	[Moment] datetime not null,
	[Type] nvarchar(100) not null,
	[Title] nvarchar(100) not null,
	[Detail] nvarchar(max) null
);
GO

/**********************************************************************************
	Keys
**********************************************************************************/

if object_id(N'[dbo].[FK_Contact_Parent]', N'F') is null
	alter table [dbo].[Contact] add constraint [FK_Contact_Parent] foreign key ([ParentID]) references [dbo].[Contact] ([ID]);
GO
if object_id(N'[dbo].[FK_Contact_ContactMethod]', N'F') is null
	alter table [dbo].[Contact] add constraint [FK_Contact_ContactMethod] foreign key ([ContactMethodID]) references [dbo].[Contact_ContactMethod] ([ID]);
GO
if object_id(N'[dbo].[FK_Contact_JobTitle]', N'F') is null
	alter table [dbo].[Contact] add constraint [FK_Contact_JobTitle] foreign key ([JobTitleID]) references [dbo].[Contact_JobTitle] ([ID]);
GO
if object_id(N'[dbo].[FK_Contact_PaymentStatus]', N'F') is null
	alter table [dbo].[Contact] add constraint [FK_Contact_PaymentStatus] foreign key ([PaymentStatusID]) references [dbo].[Contact_PaymentStatus] ([ID]);
GO
if object_id(N'[dbo].[FK_Activity_Contact]', N'F') is null
	alter table [dbo].[Activity] add constraint [FK_Activity_Contact] foreign key ([ParentID]) references [dbo].[Contact] ([ID]) on delete cascade;
GO
if object_id(N'[dbo].[FK_Activity_Type]', N'F') is null
	alter table [dbo].[Activity] add constraint [FK_Activity_Type] foreign key ([TypeID]) references [dbo].[Activity_Type] ([ID]);
GO
if object_id(N'[dbo].[FK_Activity_Status]', N'F') is null
	alter table [dbo].[Activity] add constraint [FK_Activity_Status] foreign key ([StatusID]) references [dbo].[Activity_Status] ([ID]);
GO
if object_id(N'[dbo].[FK_Activity_CallType]', N'F') is null
	alter table [dbo].[Activity] add constraint [FK_Activity_CallType] foreign key ([CallTypeID]) references [dbo].[Activity_CallType] ([ID]);
GO
if object_id(N'[dbo].[FK_Activity_Campaign]', N'F') is null
	alter table [dbo].[Activity] add constraint [FK_Activity_Campaign] foreign key ([CampaignID]) references [dbo].[Campaign] ([ID]) on delete set null;
GO
if object_id(N'[dbo].[FK_Attachment_Activity]', N'F') is null
	alter table [dbo].[Attachment] add constraint [FK_Attachment_Activity] foreign key ([ActivityID]) references [dbo].[Activity] ([ID]) on delete cascade;
GO
if object_id(N'[dbo].[FK_Attendee_Activity]', N'F') is null
	alter table [dbo].[Attendee] add constraint [FK_Attendee_Activity] foreign key ([ActivityID]) references [dbo].[Activity] ([ID]) on delete cascade;
GO
if object_id(N'[dbo].[FK_Attendee_Contact]', N'F') is null
	alter table [dbo].[Attendee] add constraint [FK_Attendee_Contact] foreign key ([ContactID]) references [dbo].[Contact] ([ID]);
GO
if object_id(N'[dbo].[FK_CustomColumn_CustomTable]', N'F') is null
	alter table [dbo].[CustomColumn] add constraint [FK_CustomColumn_CustomTable] foreign key ([TableID]) references [dbo].[CustomTable] ([ID]) on delete cascade;
GO
if object_id(N'[dbo].[FK_PropertyMapping_MappedItem]', N'F') is null
	alter table [dbo].[PropertyMapping] add constraint [FK_PropertyMapping_MappedItem] foreign key ([MappedItemID]) references [dbo].[MappedItem] ([ID]) on delete cascade;
GO
if object_id(N'[dbo].[FK_PropertyMapping_CustomColumn]', N'F') is null
	alter table [dbo].[PropertyMapping] add constraint [FK_PropertyMapping_CustomColumn] foreign key ([CustomFieldID]) references [dbo].[CustomColumn] ([ID]) on delete set null;
GO
if object_id(N'[dbo].[FK_UserMapping_MappedItem]', N'F') is null
	alter table [dbo].[UserMapping] add constraint [FK_UserMapping_MappedItem] foreign key ([MappedItemID]) references [dbo].[MappedItem] ([ID]) on delete cascade;
GO
if object_id(N'[dbo].[FK_LogUpdate_Update]', N'F') is null
	alter table [dbo].[LogUpdate] add constraint [FK_LogUpdate_Update] foreign key ([UpdateID]) references [dbo].[Update] ([ID]) on delete cascade;
GO

/**********************************************************************************
	Records
**********************************************************************************/

insert into [dbo].[Activity_Type] ([Name], [Icon])
select v.[Name], v.[Icon]
from (values
	(N'Business Note', N'note'),
	(N'Email', N'email'),
	(N'Meeting', N'calendar'),
	(N'Personal Appointment', N'calendar'),
	(N'Phone Log', N'phone2'),
	(N'Task', N'task')
) as v ([Name], [Icon])
where not exists (select 1 from [dbo].[Activity_Type] t where t.[Name] = v.[Name]);
GO

insert into [dbo].[Activity_Status] ([Name], [IsDefault], [IsResolved])
select v.[Name], v.[IsDefault], v.[IsResolved]
from (values
	(N'Open', 1, 0),
	(N'In Progress', 0, 0),
	(N'Completed', 0, 1),
	(N'Cancelled', 0, 1)
) as v ([Name], [IsDefault], [IsResolved])
where not exists (select 1 from [dbo].[Activity_Status] s where s.[Name] = v.[Name]);
GO

insert into [dbo].[Activity_CallType] ([Name])
select v.[Name]
from (values (N'Inbound'), (N'Outbound')) as v ([Name])
where not exists (select 1 from [dbo].[Activity_CallType] c where c.[Name] = v.[Name]);
GO

insert into [dbo].[Contact_ContactMethod] ([Name])
select v.[Name]
from (values (N'Email'), (N'Phone'), (N'Mobile'), (N'Fax'), (N'Mail')) as v ([Name])
where not exists (select 1 from [dbo].[Contact_ContactMethod] m where m.[Name] = v.[Name]);
GO

insert into [dbo].[Contact_PaymentStatus] ([Name])
select v.[Name]
from (values (N'Good'), (N'Overdue'), (N'On Stop')) as v ([Name])
where not exists (select 1 from [dbo].[Contact_PaymentStatus] p where p.[Name] = v.[Name]);
GO
