/*
 * Manages comments that belong to a dashboard or a favourite, with create, read, update and delete
 * operations through the shared entity base. Create and Update both validate the model first and
 * throw NotValidException listing every failure.
 */
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.Exceptions;
using Shared.Validation;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.Contexts
{
    public class CommentContext : EntityContext<Models.Comment, Master.Entities.Comment>, ICommentContext
    {
        private IMasterEntities MasterEntities { get; }

        public CommentContext(IMasterEntities masterEntities)
             : base(masterEntities)
        {
            MasterEntities = masterEntities;
        }
        
        public void Create(Models.Comment model)
        {
            Validate(model);

            var entity = new Master.Entities.Comment();

            MapModelToEntity(model, entity);

            MasterEntities.Comments.Add(entity);
            MasterEntities.SaveChanges();

            // The generated ID is copied back after SaveChanges so the caller can refer to the new
            // comment.
            model.ID = entity.ID;
        }

        public void Delete(int id)
        {
            var entity = GetEntityByID(id);

            MasterEntities.Comments.Remove(entity);
            MasterEntities.SaveChanges();
        }

        public IEnumerable<Models.Comment> GetAllForDashboard(int? dashboardID)
        {
            // The comparison runs against the nullable parameter as given, so the result depends
            // on how the provider compares null values.
            var queryResults = MasterEntities.Comments.Where(c => c.DashboardID == dashboardID);
            return CreateModelsFromEntities(queryResults);
        }

        public IEnumerable<Models.Comment> GetAllForFavourite(int? favouriteID)
        {
            var queryResults = MasterEntities.Comments.Where(c => c.FavouriteID == favouriteID);
            return CreateModelsFromEntities(queryResults);
        }

        public Models.Comment GetByID(int id)
        {
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }
        
        public void Update(Models.Comment model)
        {
            // Validation runs before the stored row is loaded, so an invalid model changes
            // nothing.
            Validate(model);

            var entity = GetEntityByID(model.ID);

            MapModelToEntity(model, entity);

            MasterEntities.SaveChanges();
        }

        private void Validate(Models.Comment model)
        {
            var messages = ValidateModel(model);
            // Every message from ValidateModel is reported together in one NotValidException.
            if (messages.Any())
                throw new NotValidException(new Report("Comment", model.ID.ToString(), messages));
        }
    }
}
