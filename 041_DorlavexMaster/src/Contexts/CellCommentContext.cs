/*
 * Stores comments attached to a cell of a query result, keyed by user, version and a byte-array
 * hash. Writes require the caller to be the comment's owner or an administrator. The overridden
 * mappers turn the query and restriction XML and the JSON coordinate into model objects and back,
 * and mark loaded dates as UTC.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models.CellComments;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;
using Newtonsoft.Json;
using Shared.Exceptions;
using Shared.Validation;

namespace Dorlavex.Master.Contexts
{
    public class CellCommentContext : EntityContext<CellComment, EFCellComment>, ICellCommentContext
    {
        public CellCommentContext(IMasterEntities masterEntities, IAuthorisationRequestor authorisationRequestor)
             : base(masterEntities)
        {
            MasterEntities = masterEntities;
            AuthorisationRequestor = authorisationRequestor;
        }

        private IMasterEntities MasterEntities { get; }

        private IAuthorisationRequestor AuthorisationRequestor { get; }

        /// <summary>
        /// Passes when the model's UserID is the requester's own ID or the requester is an
        /// administrator.
        /// </summary>
        private void Authorise(CellComment model)
        {
            if (model.UserID != AuthorisationRequestor.ID && !AuthorisationRequestor.IsAdministrator())
            {
                throw new NotAuthorisedException();
            }
        }

        public void Create(CellComment model)
        {
            Authorise(model);
            Validate(model);
             
            var entity = new EFCellComment();

            MapModelToEntity(model, entity);

            MasterEntities.EFCellComments.Add(entity);

            MasterEntities.SaveChanges();

            model.ID = entity.ID;
        }

        public void Delete(int id)
        {
            // Authorises against the stored comment, so a caller cannot delete another user's
            // comment by ID alone.
            var model = Get(id);
            Authorise(model);

            var entity = GetEntityByID(id);
            
            MasterEntities.EFCellComments.Remove(entity);

            MasterEntities.SaveChanges();
        }

        public IEnumerable<CellComment> GetByUserID(int userId)
        {
            var results = MasterEntities.EFCellComments.Where(entity => entity.UserID == userId);
            return CreateModelsFromEntities(results);
        }

        public CellComment Get(int id)
        {
            var entity = GetEntityByID(id);

            return CreateModelFromEntity(entity);
        }

        public IEnumerable<CellComment> GetAll()
        {
            var results = MasterEntities.EFCellComments;
            return CreateModelsFromEntities(results);
        }

        public IEnumerable<CellComment> GetNonCurrent(int currentVersion)
        {
            // Strict less-than: with currentVersion 3, versions 1 and 2 are returned and version 3
            // is not.
            var results = MasterEntities.EFCellComments.Where(entity => entity.Version < currentVersion);
            return CreateModelsFromEntities(results);
        }

        public IEnumerable<CellComment> GetByHashes(IEnumerable<byte[]> hashes)
        {
            var results = MasterEntities.EFCellComments.Where(entity => hashes.Contains(entity.Hash));
            return CreateModelsFromEntities(results);
        }
        
        public void Update(CellComment model)
        {
            // The incoming model is checked first so a caller cannot assign the comment to another
            // user.
            Authorise(model);
            Validate(model);

            var entity = GetEntityByID(model.ID);
            // The stored row is checked too, so a caller cannot take over someone else's comment
            // by sending their own UserID.
            Authorise(CreateModelFromEntity(entity));

            MapModelToEntity(model, entity);

            MasterEntities.SaveChanges();
        }

        protected override void MapEntityToModel(EFCellComment entity, CellComment model)
        {
            base.MapEntityToModel(entity, model);
            // SpecifyKind only relabels the stored dates as UTC without shifting them; a null
            // Modified stays null.
            model.Created = System.DateTime.SpecifyKind(model.Created, System.DateTimeKind.Utc);
            model.Modified = model.Modified.HasValue ? System.DateTime.SpecifyKind(model.Modified.Value, System.DateTimeKind.Utc) : model.Modified;

            model.QueryXml = QueryXml.FromXml(entity.QueryXml);
            // QueryXml is always parsed, while a null or empty restriction maps to a null
            // RestrictionXml.
            model.RestrictionXml = string.IsNullOrEmpty(entity.RestrictionXml) ? null : RestrictionXml.FromXml(entity.RestrictionXml);

            model.Coordinate = JsonConvert.DeserializeObject<Coordinate>(entity.Coordinate);
        }

        protected override void MapModelToEntity(CellComment model, EFCellComment entity)
        {
            base.MapModelToEntity(model, entity);

            entity.QueryXml = model.QueryXml.ToString();
            // A null RestrictionXml is stored as null, matching the empty check on the read side.
            entity.RestrictionXml = model.RestrictionXml?.ToString();
            
            entity.Coordinate = JsonConvert.SerializeObject(model.Coordinate);
        }

        private void Validate(CellComment model)
        {
            var messages = ValidateModel(model);
            if (messages.Any()) throw new NotValidException(new Report("CellComment", model.ID.ToString(), messages));
        }
    }
}
