/*
 * Minimal custom action reference with just an ID and a title.
 */
namespace Dorlavex.Master.Models
{
    public class MiniCustomActionDto
    {
        public int ID { get; set; }
        public string Title { get; set; }

    }
}
