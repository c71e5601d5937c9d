/*
 * Create, read, update and delete for Slide models, listing either all slides or the slides of one
 * presentation ID.
 */
using Dorlavex.Master.Models;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts
{
    public interface ISlideContext
    {
        void Create(Slide model);

        void Delete(int id);

        IEnumerable<Slide> GetAll();

        IEnumerable<Slide> GetAllForPresentation(int presentationID);

        Slide GetByID(int id);

        void Update(Slide model);
    }
}
