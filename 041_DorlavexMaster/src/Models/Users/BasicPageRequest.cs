namespace Dorlavex.Master.Models.Users
{
    /// <summary>
    /// Paging from a query string: how many rows to skip and how many to return. It is copied into a
    /// PageRequest, where a zero Take means no limit.
    /// </summary>
    public class BasicPageRequest
    {
        public int Skip { get; set; }

        public int Take { get; set; }
    }
}
