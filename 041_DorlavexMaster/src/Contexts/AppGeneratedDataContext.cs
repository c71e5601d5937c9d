/*
 * Stores and reads app-generated data records, converting between the model and the EF entity.
 * Writes validate first and save at once. Reads use the base class's lookup and mapping helpers.
 * The mapping overrides extend the base mapping with one conversion: the AppGeneratedDataType enum
 * is stored as its name string and parsed back when read.
 */
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.Exceptions;
using Shared.Validation;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Master.Contexts
{
    public class AppGeneratedDataContext : EntityContext<Models.AppGeneratedData, Entities.EFAppGeneratedData>, IAppGeneratedDataContext
    {
        public AppGeneratedDataContext(IMasterEntities masterEntities)
            : base(masterEntities)
        {
            MasterEntities = masterEntities;
        }

        private IMasterEntities MasterEntities { get; }


        public void Create(AppGeneratedData model)
        {
            Validate(model);

            var appGeneratedData = new EFAppGeneratedData();
            MapModelToEntity(model, appGeneratedData);
            MasterEntities.EFAppGeneratedDatas.Add(appGeneratedData);
            MasterEntities.SaveChanges();

            model.ID = appGeneratedData.ID;
        }

        public void Delete(int id)
        {
            var appGeneratedData = GetEntityByID(id);
            MasterEntities.EFAppGeneratedDatas.Remove(appGeneratedData);
            MasterEntities.SaveChanges();
        }

        public AppGeneratedData GetOrDefault(int id)
        {
            // GetOrDefault returns null when no entity has the ID, while Delete goes through
            // GetEntityByID.
            var appGeneratedData = FindEntityByID(id);
            return appGeneratedData == null ? null : CreateModelFromEntity(appGeneratedData);
        }

        public IEnumerable<AppGeneratedData> GetAll()
        {
            // The whole set is passed to the base mapper with no filtering or ordering.
            var appGeneratedDatas = MasterEntities.EFAppGeneratedDatas;
            return CreateModelsFromEntities(appGeneratedDatas);
        }

        protected override void MapEntityToModel(EFAppGeneratedData entity, AppGeneratedData model)
        {
            base.MapEntityToModel(entity, model);
            AppGeneratedDataType nameType;
            // The TryParse result is ignored, so a stored string that names no member leaves
            // nameType at the enum's default zero value instead of failing.
            System.Enum.TryParse(entity.Type, out nameType);
            model.Type = nameType;
        }

        protected override void MapModelToEntity(AppGeneratedData model, EFAppGeneratedData entity)
        {
            base.MapModelToEntity(model, entity);
            entity.Type = model.Type.ToString();
        }

        private void Validate(AppGeneratedData model)
        {
            var messages = ValidateModel(model);
            // Only the base model messages count here; unlike alert caches, there is no uniqueness
            // check.
            if (!messages.Any())
            {
                return;
            }

            throw new NotValidException(new Report("AppGeneratedData", model.ID.ToString(), messages));
        }
    }
}
