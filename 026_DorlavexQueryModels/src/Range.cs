/*
 * Holds one range: From and To as strings, an Emoji string and an integer Position, with no
 * behaviour.
 */
namespace Dorlavex.QueryModels
{
    public class Range
    {
        public string Emoji { get; set; }
        
        public string From { get; set; }
        
        public int Position { get; set; }
        
        public string To { get; set; }
    }
}
