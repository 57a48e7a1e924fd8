namespace TrayWasher.Models.Configuration
{
    /// <summary>
    /// The Scanners section of appsettings.json.
    /// </summary>
    public class ScannerConfiguration
    {
        /// <summary>
        /// Base address of the middleware; it must end with "/".
        /// </summary>
        public string MiddlewareURL { get; set; }

        public string Scanner1_WS_Address { get; set; }

        public string Scanner2_WS_Address { get; set; }

        public string ModBusIPAddress { get; set; }

        public int ModBusPort { get; set; }
    }
}
