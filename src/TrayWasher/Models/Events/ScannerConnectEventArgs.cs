using System;

namespace TrayWasher.Models.Events
{
    /// <summary>
    /// Progress of a scanner connection: a log line and the status line to show.
    /// </summary>
    public class ScannerConnectEventArgs : EventArgs
    {
        public int ScannerNumber { get; }

        public string Message { get; }

        public string StatusMessage { get; }

        public ScannerConnectEventArgs(int scannerNumber, string message, string statusMessage)
        {
            ScannerNumber = scannerNumber;
            Message = message;
            StatusMessage = statusMessage;
        }
    }
}
