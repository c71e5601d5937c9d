/*
 * Create, read, update and delete for PresentationWidget models, listing either all widgets or the
 * widgets of one slide ID.
 */
using Dorlavex.Master.Models;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts
{
    public interface IPresentationWidgetContext
    {
        void Create(PresentationWidget model);
        
        void Delete(int id);

        IEnumerable<PresentationWidget> GetAll();

        IEnumerable<PresentationWidget> GetAllForSlide(int slideID);

        PresentationWidget GetByID(int id);

        void Update(PresentationWidget model);
    }
}
