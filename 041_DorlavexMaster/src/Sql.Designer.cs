namespace Dorlavex.Master;

using System.Reflection;
using System.Resources;

/// <summary>
/// File used to access .sql scripts that live in the Dorlavex.Server.workers project.
/// Use when .sql with embedded resource option is NOT an available option
/// NOTE: There is no paircode file for this, this is standard generated file with updated comments.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
internal class Sql {
    
    /// <summary>
    /// Because of this bug https://github.com/Microsoft/msbuild/issues/1941, we aren't able to include .sql files in our master.sln. This file is used to read files that live in the Dorlavex.Server.workers project.
    /// 
    /// If embedded resources is an option, use the file location: /Master/src/Server/Workers/Dorlavex.Master/Sql/Sql.resx
    /// 
    /// This file is the file updated when the resx file is changed.
    /// 
    /// This file is still in ResourceManager format to make it easier to change (otherwise we would need to generate another tool)
    /// </summary>
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal Sql() {
    }
    
    /// <summary>
    /// Returns the cached ResourceManager instance used by this class.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager {
        get {
            if ((resourceMan == null)) {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Dorlavex.Master.Sql.Sql", typeof(Sql).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
    }
    
    /// <summary>
    /// Overrides the current thread's CurrentUICulture property for all
    /// resource lookups using this strongly typed resource class.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo Culture {
        get {
            return resourceCulture;
        }
        set {
            resourceCulture = value;
        }
    }
    
    /// <summary>
    /// Looks up a localized string similar to -- The base tables of a new analysis database. CreateDatabaseStep runs this on the build database (the current
    ///-- database), then compresses these tables; the later build steps write them [rest of string was truncated]";.
    /// </summary>
    internal static string Database {
        get {
            return ResourceManager.GetString("Database", resourceCulture);
        }
    }
    
    /// <summary>
    /// Looks up a localized string similar to -- The sync schema&apos;s items whose table or view exists (SyncItemRepository.GetSyncItems fills {{schema}} and
    ///-- {{quoted_schema}}). An item&apos;s object is named after its source and itself, as the entity model&apos;s ObjectName.
    ///select
    ///    i.[ID],
    ///    i.[SourceID],
    ///    s.[Name] as [SourceName],
    ///    i.[Name] as [ItemName],
    ///    o.[name] as [ObjectName],
    ///    convert(bit, 1) as [IsExisty],
    ///    convert(bit, case when o.[type] = &apos;V&apos; then 1 else 0 end) as [IsView]
    ///from {{quoted_schema}}.[Item] as i
    ///join {{quoted_schema}}.[Source] as s on s.[ID] = i.[SourceID]
    ///join sys.objects as o on o.[schema_id] = schema_id(N&apos;{{schema}}&apos;) and o.[name] = s.[Name] + N&apos;_&apos; + i.[Name] and o.[type] in (&apos;U&apos;, &apos;V&apos;)
    ///order by s.[Name], i.[Name];.
    /// </summary>
    internal static string FindExistySyncItems {
        get {
            return ResourceManager.GetString("FindExistySyncItems", resourceCulture);
        }
    }
    
    /// <summary>
    /// Looks up a localized string similar to Master.
    /// </summary>
    internal static string DorlavexMaster {
        get {
            return ResourceManager.GetString("DorlavexMaster", resourceCulture);
        }
    }
    
    /// <summary>
    /// Looks up a localized string similar to Dorlavex.
    /// </summary>
    internal static string DorlavexSync {
        get {
            return ResourceManager.GetString("DorlavexSync", resourceCulture);
        }
    }
    
    /// <summary>
    /// Looks up a localized string similar to IF EXISTS(SELECT name FROM sys.databases WHERE name = &apos;QueryEngine&apos;) DROP DATABASE QueryEngine;
    ///
    ///---- Equivalent to master script /Master/Database/QueryEngine.dbfoundry.sql
    ///
    ///create database QueryEngine;.
    /// </summary>
    internal static string QueryEngine {
        get {
            return ResourceManager.GetString("QueryEngine", resourceCulture);
        }
    }
}
