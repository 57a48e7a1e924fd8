using System.Collections.Generic;

namespace TrayWasher.Models
{
    /// <summary>
    /// Every code each scanner has read, kept for matching later pairs.
    /// </summary>
    public class ScannerData
    {
        public List<string> scannerOneData = new List<string>();
        public List<string> scannerTwoData = new List<string>();
    }
}
