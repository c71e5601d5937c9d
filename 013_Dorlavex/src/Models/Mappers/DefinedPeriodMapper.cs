/*
 * Converts defined periods between the Web API model and two master-side types, the entity and the
 * model. Each conversion creates a fresh output, copies same-named properties with CopyProperties,
 * then overwrites UserID. On the way out, integer user IDs become GlobalIdentifiers through the
 * lookup; on the way in they are resolved back to integers. The model variants also carry the
 * period type across between TypeID and PeriodTypeID. The Many methods materialise the input once
 * and then map each item lazily.
 */
using AutoMapper;
using Dorlavex.Identity;
using WebApiModels = Dorlavex.Models.WebApi;
using MasterModels = Dorlavex.Master.Entities;
using Shared.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Models.Mappers
{
	public static class DefinedPeriodMapper
	{
		public static WebApiModels.DefinedPeriod MasterToWebApi(MasterModels.DefinedPeriod definedPeriod, IGlobalIdentifierLookup globalIdentifierLookup)
		{
            var output = new WebApiModels.DefinedPeriod();

            // Map static parts.
            output.CopyProperties(definedPeriod);

            // Map complex parts.
            output.UserID = definedPeriod.UserID.HasValue ? (GlobalIdentifier?)definedPeriod.UserID.Value.ToGlobalId<UserId>(globalIdentifierLookup) : null;

            return output;
        }

		public static IEnumerable<WebApiModels.DefinedPeriod> MasterToWebApiMany(IEnumerable<MasterModels.DefinedPeriod> definedPeriods, IGlobalIdentifierLookup globalIdentifierLookup)
		{
            // Select is deferred, so each enumeration of the result runs MasterToWebApi again for
            // every item and builds new objects.
            return definedPeriods.ToList().Select(dp => MasterToWebApi(dp, globalIdentifierLookup));
        }

		public static MasterModels.DefinedPeriod WebApiToMaster(WebApiModels.DefinedPeriod definedPeriod, IGlobalIdentifierLookup globalIdentifierLookup)
		{
            var output = new MasterModels.DefinedPeriod();
            // Map static parts.
            output.CopyProperties(definedPeriod);

            // Map complex parts.
            output.UserID = definedPeriod.UserID.HasValue ? (int?)definedPeriod.UserID.Value.ToId<UserId>(globalIdentifierLookup, "WebApiToMaster", true) : null;

            return output;
		}

		public static Dorlavex.Master.Models.DefinedPeriod WebApiToModel(WebApiModels.DefinedPeriod definedPeriod, IGlobalIdentifierLookup globalIdentifierLookup)
		{
            var output = new Dorlavex.Master.Models.DefinedPeriod();
            // Map static parts.
            output.CopyProperties(definedPeriod);

            // Map complex parts.
            output.UserID = definedPeriod.UserID.HasValue ? (int?)definedPeriod.UserID.Value.ToId<UserId>(globalIdentifierLookup, "WebApiToMaster", true) : null;
            // The type ID is assigned explicitly because the two types name it differently, and it
            // is set after the property copy so this value is the one that stays.
            output.PeriodTypeID = definedPeriod.TypeID;

            return output;
        }

        public static WebApiModels.DefinedPeriod ModelToWebApi(Dorlavex.Master.Models.DefinedPeriod definedPeriod, IGlobalIdentifierLookup globalIdentifierLookup)
        {
            var output = new WebApiModels.DefinedPeriod();

            // Map static parts.
            output.CopyProperties(definedPeriod);

            // Map complex parts.
            output.UserID = definedPeriod.UserID.HasValue ? (GlobalIdentifier?)definedPeriod.UserID.Value.ToGlobalId<UserId>(globalIdentifierLookup) : null;
            // Mirrors WebApiToModel, putting PeriodTypeID back into TypeID so a round trip keeps
            // the type.
            output.TypeID = definedPeriod.PeriodTypeID;

            return output;
        }

        public static IEnumerable<WebApiModels.DefinedPeriod> ModelToWebApiMany(IEnumerable<Dorlavex.Master.Models.DefinedPeriod> definedPeriods, IGlobalIdentifierLookup globalIdentifierLookup)
        {
            // Like MasterToWebApiMany, this is lazy: results are rebuilt on every enumeration.
            return definedPeriods.ToList().Select(dp => ModelToWebApi(dp, globalIdentifierLookup));
        }
    }
}
