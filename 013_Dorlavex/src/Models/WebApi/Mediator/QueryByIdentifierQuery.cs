/*
 * Query asking for one ApiType object by integer ID.
 */
using Shared.CQS;

namespace Dorlavex.Models.WebApi.Mediator
{
    public class QueryByIdentifierQuery<ApiType> : IQuery<ApiType> where ApiType : WebApiObject
    {
        public int ID;
    }
}
