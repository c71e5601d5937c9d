using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Dorlavex.CRM
{
    /// <summary>
    ///  Sql class
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Sql
    {
        /// <summary>
        /// This is created on first use without locking. Concurrent first reads may each build a
        /// manager, and the last one assigned is kept.
        /// </summary>
        private static System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// While this is null, lookups use the current thread's CurrentUICulture.
        /// </summary>
        private static System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Sql()
        {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    // The manifest resource name must match the embedded resource. If the file is
                    // renamed or moved without updating this, DorlavexCRM fails at run time with
                    // MissingManifestResourceException.
                    resourceMan = new global::System.Resources.ResourceManager("Dorlavex.CRM.Sql.Sql", typeof(Sql).Assembly);
                }

                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to /**********************************************************************************
        ///	This script is designed to be called in the context of the Dorlavex.CRM database, specifically
        ///	to create missing CRM database tables and records and update existing database tables and columns.
        ///	
        ///	It is designed to be safe and can be run multiple times.  It always checks for existing database objects.  The script will not alter
        ///	any data if the CRM database already exists.
        ///	
        ///	This script is generally divided into three distinct sections:
        ///	- Table definitions
        ///     Name
        ///     Address
        ///     Address1
        ///     Address2
        ///     Address3
        ///     City
        ///     Country
        ///     Website
        ///     Phone
        ///     Type
        ///     Industry
        ///     Main Con [rest of string was truncated]&quot;;.
        /// </summary>
        internal static string DorlavexCRM
        {
            get
            {
                // The whole database script comes back as one resource string. It is looked up
                // again on each read, and the result is passed to CreateOrUpdateCRMDatabase for
                // name replacement.
                return ResourceManager.GetString("DorlavexCRM", resourceCulture);
            }
        }
    }
}
