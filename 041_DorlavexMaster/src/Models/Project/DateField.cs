/*
 * Plain data holder for a date field's format code, id, name and title.
 */
namespace Dorlavex.Master.Models.Project
{
    public class DateField
    {
        public int format { get; set; }
        public int id { get; set; }
        public string name { get; set; }
        public string title { get; set; }
    }
}
