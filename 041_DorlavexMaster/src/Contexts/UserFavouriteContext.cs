/*
 * Creates, reads, updates and deletes the links between favourites and users. Create and Update
 * run the model's validation first, and Delete and GetByID use the inherited lookup by ID.
 * GetAllForFavourite filters by favourite and can eager-load each row's User for the mapped
 * models.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Shared.ContextHelpers;
using Shared.Extensions;
using Shared.Exceptions;
using Shared.Validation;
using UserFavourite = Dorlavex.Master.Models.UserFavourite;

namespace Dorlavex.Master.Contexts
{
    internal class UserFavouriteContext : EntityContext<UserFavourite, Entities.UserFavourite>, IUserFavouriteContext
    {
        private IMasterEntities MasterEntities { get; }

        public UserFavouriteContext(IMasterEntities masterEntities) : base(masterEntities)
        {
            MasterEntities = masterEntities;
        }

        public void Create(UserFavourite model)
        {
            Validate(model);

            var userFavourite = new Entities.UserFavourite();

            MapModelToEntity(model, userFavourite);

            MasterEntities.UserFavourites.Add(userFavourite);
            MasterEntities.SaveChanges();
        }

        public void Delete(int id)
        {
            var entity = GetEntityByID(id);

            MasterEntities.UserFavourites.Remove(entity);
            MasterEntities.SaveChanges();
        }

        public UserFavourite GetByID(int id)
        {
            var entity = GetEntityByID(id);
            return CreateModelFromEntity(entity);
        }
        
        public IEnumerable<UserFavourite> GetAllForFavourite(int favouriteID, bool includeUser = false)
        {
            var userFavouriteQueryable = MasterEntities.UserFavourites.Where(uf => uf.FavouriteID == favouriteID);

            if (includeUser)
            {
                // With includeUser set, User is loaded with the rows so MapToFavourite can copy
                // it; otherwise MapToFavourite does not touch User.
                userFavouriteQueryable = userFavouriteQueryable.Include("User");
            }

            // The rows are fetched at ToList, but mapping is deferred until the caller enumerates
            // the result.
            return userFavouriteQueryable
                .ToList()
                .Select(entity => MapToFavourite(entity, includeUser));
        }

        public void Update(UserFavourite model)
        {
            Validate(model);

            // The row is matched by the user and favourite pair rather than by ID. First throws
            // InvalidOperationException when no row matches.
            var userFavourite = MasterEntities.UserFavourites.First(uf => uf.UserID == model.UserID && uf.FavouriteID == model.FavouriteID);

            MapModelToEntity(model, userFavourite);
            MasterEntities.SaveChanges();
        }

        private UserFavourite MapToFavourite(Entities.UserFavourite entity, bool includeUser = false)
        {
            var favourite = CreateModelFromEntity(entity);

            if (includeUser)
            {
                var user = new User();
                user.CopyProperties(entity.User);
                favourite.User = user;
            }
            return favourite;
        }

        private void Validate(UserFavourite model)
        {
            var messages = ValidateModel(model);

            if (messages.Any())
            {
                // The report is keyed by FavouriteID, so validation errors name the favourite.
                throw new NotValidException(new Report(nameof(UserFavourite), model.FavouriteID.ToString(), messages));
            }
        }
    }
}
