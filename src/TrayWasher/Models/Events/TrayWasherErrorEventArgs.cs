using System;

namespace TrayWasher.Models.Events
{
    /// <summary>
    /// An error to show, with the status text that replaces the barcode on screen.
    /// </summary>
    public class TrayWasherErrorEventArgs : EventArgs
    {
        public string Status { get; }

        public string ErrorMessage { get; }

        public TrayWasherErrorEventArgs(string status, string errorMessage)
        {
            Status = status;
            ErrorMessage = errorMessage;
        }
    }
}
