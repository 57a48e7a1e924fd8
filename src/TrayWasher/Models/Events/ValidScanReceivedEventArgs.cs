/*
 * Carries a matched pair of reads to the subscribers, exactly as the constructor receives it.
 */
using System;

namespace TrayWasher.Models.Events
{
    /// <summary>
    /// Both scanners read the same valid tray barcode.
    /// </summary>
    public class ValidScanReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// The code both scanners agreed on. The tests compare it with the outData text of the
        /// cycle reports.
        /// </summary>
        public string Barcode { get; }

        public string Scanner1Barcode { get; }

        public string Scanner2Barcode { get; }

        public ValidScanReceivedEventArgs(string barcode, string scanner1Barcode, string scanner2Barcode)
        {
            Barcode = barcode;
            Scanner1Barcode = scanner1Barcode;
            Scanner2Barcode = scanner2Barcode;
        }
    }
}
