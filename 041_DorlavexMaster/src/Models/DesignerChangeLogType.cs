/*
 * Two change log kinds; DatabaseDesign is 0 and is the default value.
 */
namespace Dorlavex.Master.Models
{
    public enum DesignerChangeLogType
    {
        DatabaseDesign,
        SyncView
    }
}
