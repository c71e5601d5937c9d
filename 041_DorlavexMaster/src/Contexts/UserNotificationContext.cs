/*
 * Stores and reads links between a user and a notification, keyed by the pair of user ID and
 * notification ID rather than by a single ID. Create and Update validate the model before they
 * touch the entity set. Every write ends with its own SaveChanges, so each call commits by itself.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.SharedModels;
using Shared.Exceptions;
using Shared.Validation;

namespace Dorlavex.Master.Contexts
{
	internal class UserNotificationContext : EntityContext<UserNotification, EFUserNotification>, IUserNotificationContext
	{
		private IMasterEntities MasterEntities { get; }

		public UserNotificationContext(IMasterEntities masterEntities) : base(masterEntities)
		{
			MasterEntities = masterEntities;
		}

		public void Create(UserNotification model)
		{
			Validate(model);
			var entity = new EFUserNotification();
			MapModelToEntity(model, entity);
			MasterEntities.EFUserNotifications.Add(entity);
			MasterEntities.SaveChanges();
		}

		/// <summary>
		/// GetEntityByID resolves the entity from the composite pair before it is removed and the
		/// change is saved.
		/// </summary>
		public void Delete(int userID, int notificationID)
		{
			var entity = GetEntityByID(userID, notificationID);

			MasterEntities.EFUserNotifications.Remove(entity);
			MasterEntities.SaveChanges();
		}

		public IEnumerable<UserNotification> GetAll()
		{
			var entities = MasterEntities.EFUserNotifications;
			return CreateModelsFromEntities(entities);
		}

		public UserNotification GetByID(int userID, int notificationID)
		{
			var entity = GetEntityByID(userID, notificationID);
			return CreateModelFromEntity(entity);
		}

		public void Update(UserNotification model)
		{
			Validate(model);
			var entity = GetEntityByID(model.UserID, model.NotificationID);
			MapModelToEntity(model, entity);
			MasterEntities.SaveChanges();
		}

		/// <summary>
		/// Any validation message stops the call before the entity set changes. The report carries
		/// only the notification ID, so the user ID does not appear in it.
		/// </summary>
		private void Validate(UserNotification model)
		{
			var validationResult = ValidateModel(model);
			if (validationResult.Any())
			{
				throw new NotValidException(new Report("UserNotification", model.NotificationID.ToString(), validationResult));
			}
		}
	}
}
