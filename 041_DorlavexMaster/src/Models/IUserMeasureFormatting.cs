/*
 * Contract for one user's formatting of one measure in one database: format string, visibility and
 * optional sequence.
 */
namespace Dorlavex.Master.Models
{
    public interface IUserMeasureFormatting
    {
        int DatabaseID { get; set; }
        string FormatString { get; set; }
        int ID { get; set; }
        bool IsVisible { get; set; }
        string Measure { get; set; }
        int? Sequence { get; set; }
        int UserID { get; set; }
    }
}
