/*
 * Declares a service that connects to each scanner by WebSocket address and scanner number and
 * keeps each scanner's latest code. It reports each pair of reads as a valid or invalid scan, and
 * raises events for connection progress and errors.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TrayWasher.Models;
using TrayWasher.Services;

namespace TrayWasher.Interfaces
{
    /// <summary>
    /// Reads both scanners and raises one event for each pair of reads.
    /// </summary>
    public interface IBarcodeScannerService
    {
        bool IsScanning { get; set; }

        bool IsManualMode { get; set; }

        /// <summary>
        /// Holds scanner 1's latest code. The tests preset Scanner2BarCode, so that a single read
        /// on scanner 1 completes a pair.
        /// </summary>
        string Scanner1BarCode { get; set; }

        string Scanner2BarCode { get; set; }

        List<Scanner> ScannerSockets { get; set; }

        event BarcodeScannerService.ValidScanReceivedEventHandler ValidScanReceived;

        event BarcodeScannerService.InvalidScanReceivedEventHandler InValidScanReceived;

        event BarcodeScannerService.ScannerConnectedEventHandler ScannerConnected;

        event BarcodeScannerService.ErrorEventHandler ErrorEventOccurred;

        Task ConnectAndSetupListener(string uri, int scannerNumber);

        void ProcessManualMode();
    }
}
