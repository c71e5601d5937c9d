/*
 * Holds the selected Hwm column name for previews, and can only be built through a factory that
 * returns None when no usable column exists.
 */
using CSharpFunctionalExtensions;

namespace Dorlavex.Sync.Client.DataItems.Preview
{
    public class PreviewHwmColumn
    {
        private PreviewHwmColumn(string selectedHwmColumnName)
        {
            SelectedHwmColumnName = selectedHwmColumnName;
        }

        private string SelectedHwmColumnName { get; }

        /// <summary>
        /// A value is produced only when the name is not null or whitespace and the column may be
        /// set; for example ("Id", false) gives None.
        /// </summary>
        public static Maybe<PreviewHwmColumn> Create(string selectedHwmColumnName, bool canSetColumnForHwm)
        {
            if (!string.IsNullOrWhiteSpace(selectedHwmColumnName) && canSetColumnForHwm)
            {
                return new PreviewHwmColumn(selectedHwmColumnName);
            }
            
            return Maybe<PreviewHwmColumn>.None;
        }

        public override string ToString()
        {
            return SelectedHwmColumnName;
        }
    }
}
