-- Moves the LDAP settings of an existing installation's web.config into the master database, as global settings
-- (no user, no database) under the names 041's SystemSettings gives them. Configuration.MigrateLDAPDetails puts the
-- database name and the three values in place of the capitalised words before it runs the script, so they stand here
-- as it fills them; they are stored unencrypted, which the application reads as they are.
USE [DORLAVEX_MASTER];
GO

DECLARE @settings TABLE ([Name] nvarchar(128) not null, [Value] nvarchar(max) null);
INSERT INTO @settings ([Name], [Value]) VALUES
    (N'LDAPConnectionString', N'CONNECTION_STRING'),
    (N'LDAPUsername', N'USERNAME'),
    (N'LDAPPassword', N'PASSWORD');

UPDATE s SET s.[Value] = n.[Value], s.[IsEncrypted] = 0, s.[ModifiedOn] = GETUTCDATE()
FROM [dbo].[Setting] AS s
JOIN @settings AS n ON LOWER(s.[Name]) = LOWER(n.[Name])
WHERE s.[UserID] IS NULL AND s.[DatabaseID] IS NULL;

INSERT INTO [dbo].[Setting] ([Name], [Value], [IsEncrypted], [ModifiedOn])
SELECT n.[Name], n.[Value], 0, GETUTCDATE()
FROM @settings AS n
WHERE NOT EXISTS (SELECT * FROM [dbo].[Setting] AS s
                  WHERE LOWER(s.[Name]) = LOWER(n.[Name]) AND s.[UserID] IS NULL AND s.[DatabaseID] IS NULL);
GO
