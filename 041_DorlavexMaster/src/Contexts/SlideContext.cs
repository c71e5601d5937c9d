/*
 * Provides create, read, update and delete for slides, translating between the Slide model and the
 * EFSlide entity through the base context's mapping and lookup helpers. Create and Update validate
 * the model first and throw NotValidException with a report when any rule fails, so nothing is
 * written. Every write calls SaveChanges at once, so each call is its own unit of work.
 */
using Dorlavex.Master.Contexts.Interfaces;
using Dorlavex.Master.Entities;
using Shared;
using Shared.Exceptions;
using Shared.Validation;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts
{
    public class SlideContext: EntityContext<Dorlavex.Master.Models.Slide, Dorlavex.Master.Entities.EFSlide>, IQueryableContext<Dorlavex.Master.Models.Slide>, ISlideContext
    {
        public SlideContext(IMasterEntities masterEntities)
            : base(masterEntities)
        {
            MasterEntities = masterEntities;
        }

        /// <summary>
        /// The same entity set handed to the base constructor, used here for adding, removing,
        /// querying and saving slides.
        /// </summary>
        private IMasterEntities MasterEntities { get; }

        public void Create(Dorlavex.Master.Models.Slide model)
        {
            Validate(model);
            var entity = new EFSlide();
            MapModelToEntity(model, entity);

            MasterEntities.EFSlides.Add(entity);
            MasterEntities.SaveChanges();

            // The entity's ID is only known after SaveChanges, so it is copied back so that
            // callers can use the model to reach the stored slide.
            model.ID = entity.ID;
        }

        public void Delete(int id)
        {
            var entity = GetEntityByID(id);
            MasterEntities.EFSlides.Remove(entity);
            MasterEntities.SaveChanges();
        }

        public IEnumerable<Dorlavex.Master.Models.Slide> GetAll()
        {
            var entities = MasterEntities.EFSlides.ToList();
            return CreateModelsFromEntities(entities);
        }

        public IEnumerable<Dorlavex.Master.Models.Slide> GetAllForPresentation(int presentationID)
        {
            // The presentation filter runs inside the query, so only matching slides are loaded
            // before mapping.
            var entities = MasterEntities.EFSlides.Where(s => s.PresentationID == presentationID).ToList();
            return CreateModelsFromEntities(entities);
        }

        public Dorlavex.Master.Models.Slide GetByID(int id)
        {
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }

        public void Update(Dorlavex.Master.Models.Slide model)
        {
            Validate(model);

            // The stored entity is looked up by the model's ID and overwritten in place, so
            // SaveChanges persists the tracked changes.
            var entity = GetEntityByID(model.ID);
            MapModelToEntity(model, entity);

            MasterEntities.SaveChanges();
        }


        private void Validate(Dorlavex.Master.Models.Slide model)
        {
            var result = ValidateModel(model);
            if (result.Any())
            {
                // The report names the "Slide" type and the ID the model carries, which for Create
                // is whatever it held before any ID was assigned.
                throw new NotValidException(new Report("Slide", model.ID.ToString(), result));
            }
        }
    }
}
