using System;

namespace TrayWasher.Models.Events
{
    /// <summary>
    /// A pair of reads that failed a rule; Status is "No Read", "Mismatch" or "Invalid".
    /// </summary>
    public class InvalidScanReceivedEventArgs : EventArgs
    {
        public string Message { get; }

        public string Scanner1Barcode { get; }

        public string Scanner2Barcode { get; }

        public string Status { get; }

        public InvalidScanReceivedEventArgs(string message, string scanner1Barcode, string scanner2Barcode, string status)
        {
            Message = message;
            Scanner1Barcode = scanner1Barcode;
            Scanner2Barcode = scanner2Barcode;
            Status = status;
        }
    }
}
