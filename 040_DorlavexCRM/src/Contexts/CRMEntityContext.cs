/*
 * Base for CRM entity contexts: it keeps the shared CRMContext for subclasses and hides the
 * inherited key lookup with an internal method that forwards to it, so other code in this assembly
 * can call it.
 */
using Shared.LegacyContextHelpers;
using System;
using System.Data.Entity;

namespace Dorlavex.CRM.Contexts
{
	public abstract class CRMEntityContext<ModelType, EntityType>
		: EntityContext<ModelType, EntityType>
		where EntityType : class
	{
		protected CRMEntityContext(CRMContext crmContext, Func<DbContext> entitiesDelegate)
			: base(entitiesDelegate)
		{
			CRM = crmContext;
		}

		protected CRMContext CRM { get; }

		internal new EntityType GetEntityByID(params object[] keyValues)
		{
			return base.GetEntityByID(keyValues);
		}
	}
}
