namespace TrayWasher.Models.Middleware
{
    /// <summary>
    /// Whether a tray may be used, i.e. was not returned at the washer already.
    /// </summary>
    public class TrayAvailabilityResponse
    {
        public bool IsAvailable { get; set; }
    }
}
