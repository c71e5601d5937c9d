namespace Shared.Helpers
{
    /// <summary>
    /// Sorting and paging for a list. A zero Skip or Take leaves that step out, so Take 0 means
    /// every row.
    /// </summary>
    public class PageRequest
    {
        public PageRequest()
        {
        }

        public PageRequest(string sortColumn, bool sortDescending, int skip, int take)
        {
            SortColumn = sortColumn;
            SortDescending = sortDescending;
            Skip = skip;
            Take = take;
        }

        public string SortColumn { get; set; }
        public bool SortDescending { get; set; }
        public int Skip { get; set; }
        public int Take { get; set; }
    }
}
