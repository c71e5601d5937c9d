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
    /// Looks up a localized string similar to IF EXISTS(SELECT name FROM sys.databases WHERE name = &apos;Master&apos;) DROP DATABASE Master;
    ///
    ///---- Equivalent to master script /Master/Database/Master.dbfoundry.sql
    ///
    ///create database Master;
    ///create database Dorlavex;
    ///GO.
    /// </summary>
    internal static string Database {
        get {
            return ResourceManager.GetString("Database", resourceCulture);
        }
    }
    
    /// <summary>
    /// Looks up a localized string similar to IF EXISTS (SELECT 1 FROM [Master].dbo.SyncItems AS A WHERE A.SyncItemTypeID = {syncItemTypeId} AND A.ExternalId = @externalId AND NOT EXISTS (SELECT 1 FROM [Master].dbo.SyncItems AS B WHERE B.SyncItemTypeID = {syncItemTypeId} AND B.ExternalId = @externalId AND B.Created &gt; A.Created))
    ///SELECT 1 ELSE SELECT 0.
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
