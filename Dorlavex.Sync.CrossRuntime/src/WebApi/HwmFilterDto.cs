namespace Dorlavex.Sync.CrossRuntime.WebApi
{
    /// <summary>
    /// Narrows a high-water-mark lookup to the rows where the column SelectedHwmFilter equals
    /// HwmFilterValue.
    /// </summary>
    public class HwmFilterDto
    {
        public string SelectedHwmFilter { get; set; }

        public string HwmFilterValue { get; set; }
    }
}
