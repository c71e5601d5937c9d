/*
 * Generic contract that returns every item of type T as an enumerable.
 */
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts
{
    public interface IQueryableContext<T>
    {
        IEnumerable<T> GetAll();
    }
}
