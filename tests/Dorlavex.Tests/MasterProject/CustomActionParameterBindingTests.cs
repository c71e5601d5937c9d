/*
 * Builds the parameter binder for one custom action run by reflection. It checks what Bind returns
 * for a text parameter the user supplied and for a hidden parameter the user left out.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Dorlavex.Master.Models;
using Xunit;

namespace Dorlavex.Tests.MasterProject
{
    /// <summary>
    /// A custom action's parameters bound for one run from the values the user sent
    /// (Dorlavex.Master's internal ParameterBindingProvider, as CustomActionContext creates it).
    /// </summary>
    public class CustomActionParameterBindingTests
    {
        [Fact]
        public void A_hidden_database_id_the_user_values_leave_out_binds_null()
        {
            var parameters = new[]
            {
                new Parameter { Name = "region", Type = "Text", Value = "North" },
                new Parameter { Name = "database", Type = "Hidden", Value = "@DatabaseID" },
            };
            // The binder is looked up by name with nonpublic binding, and its constructor
            // arguments are passed by position; the dictionary holds the user's values, here
            // region set to South.
            var provider = Activator.CreateInstance(typeof(Parameter).Assembly.GetType("Dorlavex.Master.Helpers.CustomAction.ParameterBindingProvider", true),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { 1, "user", parameters, new DateTime(2024, 3, 15), new Dictionary<string, string> { ["region"] = "South" }, null, null }, null);

            var bound = (IDictionary<string, object>)provider.GetType().GetMethod("Bind").Invoke(provider, new object[] { null, false });

            // The user's South replaces the stored North, and the hidden @DatabaseID parameter,
            // absent from the user values, binds to null.
            Assert.Equal("South", bound["region"]);
            Assert.Null(bound["database"]);
        }
    }
}
