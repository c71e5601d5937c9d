/*
 * Groups a MasterID with a bracket label and a name.
 */
namespace Dorlavex.Rebates.Models
{
    public class UnpostedTransaction
    {
        public string Bracket { get; set; }
        public int MasterID { get; set; }
        public string Name { get; set; }
    }
}
