namespace TrayWasher.Models.Middleware
{
    /// <summary>
    /// Books a tray as returned at the washer.
    /// </summary>
    public class ReturnTrayAtWasherRequest
    {
        public string Barcode { get; set; }

        public string UserId { get; set; }
    }
}
