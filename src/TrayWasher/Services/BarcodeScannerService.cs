/*
 * Connects to two barcode scanners over WebSockets and reads each message as XML into a
 * CycleReport. It stores that report's OutData in the slot for its scanner number, then judges the
 * pair once both slots are filled. ConnectAndSetupListener connects and awaits SetupListener,
 * which receives whole messages and passes each one to ProcessIncomingData, which calls
 * ProcessBarcodes. Both listeners share the two barcode fields, and each branch of ProcessBarcodes
 * that judges a pair clears them. Results, connection progress and errors go out through events,
 * and every judged pair is kept in scannerDataArchive, which IsMatch searches.
 */
using log4net;
using Microsoft.Extensions.Options;
using Sentry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using TrayWasher.Interfaces;
using TrayWasher.Models;
using TrayWasher.Models.Configuration;
using TrayWasher.Models.Events;

namespace TrayWasher.Services
{
    public class BarcodeScannerService : IBarcodeScannerService
    {
        #region Fields
        private readonly ILogService _logger;
        /// <summary>
        /// SetupListener checks this before each message, so setting it to false ends the loop at
        /// the next message boundary; a receive that is already awaiting is not interrupted.
        /// </summary>
        public bool IsScanning { get; set; } = true;
        public bool IsManualMode { get; set; } = false;
        /// <summary>
        /// These explicit interface properties read and write the public fields below, so interface
        /// callers and the listeners share the same two slots.
        /// </summary>
        string IBarcodeScannerService.Scanner1BarCode { get => scanner1Barcode; set => scanner1Barcode = value; }
        string IBarcodeScannerService.Scanner2BarCode { get => scanner2Barcode; set => scanner2Barcode = value; }

        public List<Scanner> ScannerSockets { get; set; } = new List<Scanner>();

        /// <summary>
        /// An empty string means no barcode is waiting for that scanner; ProcessBarcodes acts only
        /// when neither slot is empty.
        /// </summary>
        public string scanner1Barcode = "";
        public string scanner2Barcode = "";
        /// <summary>
        /// Each pair that reaches evaluation is appended here after scrubbing, and IsMatch searches
        /// these lists as well as comparing the current pair.
        /// </summary>
        private ScannerData scannerDataArchive = new ScannerData();
        public event ValidScanReceivedEventHandler ValidScanReceived;
        public event InvalidScanReceivedEventHandler InValidScanReceived;
        public event ScannerConnectedEventHandler ScannerConnected;
        public event ErrorEventHandler ErrorEventOccurred;


        #endregion
        #region Delegates

        public delegate void ValidScanReceivedEventHandler(object sender, ValidScanReceivedEventArgs e);
        public delegate void InvalidScanReceivedEventHandler(object sender, InvalidScanReceivedEventArgs e);
        public delegate void ScannerConnectedEventHandler(object sender, ScannerConnectEventArgs e);
        public delegate void ErrorEventHandler(object sender, TrayWasherErrorEventArgs e);

        #endregion

        #region Constructors

        public BarcodeScannerService(ILogService logger)
        {

            _logger = logger;

        }
        #endregion

        #region Methods

        /// <summary>
        /// The returned task completes only when the listener loop ends, and the socket is disposed
        /// then. Errors from connecting or listening are raised as ErrorEventOccurred and sent to
        /// Sentry, not rethrown. If the socket is not Open after connecting, the method returns
        /// without listening.
        /// </summary>
        public async Task ConnectAndSetupListener(string uri, int scannerNumber)
        {

            try
            {
                using (var socket = new ClientWebSocket())
                {
                    OnScannerInfoReceived(new ScannerConnectEventArgs(scannerNumber, $"Attempting to connect to scanner {scannerNumber}...", "Establishing connection to scanners..."));

                    await socket.ConnectAsync(new Uri(uri), CancellationToken.None);

                    OnScannerInfoReceived(new ScannerConnectEventArgs(scannerNumber, $"Successfully connected to scanner {scannerNumber}...", "Establishing connection to scanners..."));

                    if (socket.State == WebSocketState.Open)
                    {
                        // The scanner is added before the count below, so this connection is
                        // included in it.
                        ScannerSockets.Add(new Scanner(scannerNumber, socket));

                        // Only the connection that brings the number of open sockets to exactly
                        // two raises the ready message.
                        if (ScannerSockets.Where(s => s.Socket.State == WebSocketState.Open).Count() == 2)
                        {
                            OnScannerInfoReceived(new ScannerConnectEventArgs(scannerNumber, "Scanners ready...", "Waiting on data from scanners..."));
                        }

                        // This is awaited inside the using block so the socket stays alive for as
                        // long as the listener runs.
                        await SetupListener(socket, scannerNumber);
                    }
                }
            }
            catch (Exception ex)
            {
                OnErrorEvent(new TrayWasherErrorEventArgs("Error", "Scanner connection error - " + ex.Message));
                SentrySdk.CaptureException(ex);
            }
        }
        protected virtual void OnScannerInfoReceived(ScannerConnectEventArgs e)
        {
            ScannerConnected?.Invoke(this, e);
        }

        protected virtual void OnValidScanReceived(ValidScanReceivedEventArgs e)
        {
            ValidScanReceived?.Invoke(this, e);

        }

        protected virtual void OnInvalidScanReceived(InvalidScanReceivedEventArgs e)
        {
            InValidScanReceived?.Invoke(this, e);

        }

        protected virtual void OnErrorEvent(TrayWasherErrorEventArgs e)
        {
            ErrorEventOccurred?.Invoke(this, e);

        }

        /// <summary>
        /// Each iteration assembles one complete WebSocket message, possibly over several receives
        /// of up to 2048 bytes, before handing it on. A failed message is reported, and the loop
        /// goes on to the next one while the socket stays open.
        /// </summary>
        public async Task SetupListener(ClientWebSocket socket, int scannerNumber)
        {
            // One buffer is reused for every receive; each chunk is copied into the stream before
            // the next receive overwrites it.
            var buffer = new ArraySegment<byte>(new byte[2048]);

            while (IsScanning && socket.State == WebSocketState.Open)
            {
                // A fresh stream for each message keeps bytes from a failed or partial message out
                // of the next one.
                using (var ms = new MemoryStream())
                {
                    try
                    {
                        WebSocketReceiveResult result;
                        do
                        {
                            result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                            ms.Write(buffer.Array, buffer.Offset, result.Count);
                        } while (!result.EndOfMessage);

                        // The Close frame is checked only after the do loop, which ends on it
                        // because a Close frame arrives with EndOfMessage set.
                        if (result.MessageType == WebSocketMessageType.Close)
                        {
                            break;
                        }
                        // The writes left the position at the end, and without rewinding, the
                        // reader would see an empty string.
                        ms.Seek(0, SeekOrigin.Begin);
                        await ProcessIncomingData(ms, scannerNumber);

                    }
                    catch (Exception ex)
                    {
                        // Deserialization and processing failures land here too; the loop then
                        // continues with the next message while the socket is still open.
                        OnErrorEvent(new TrayWasherErrorEventArgs("Socket Error", ex.Message));
                        SentrySdk.CaptureException(ex);
                    }
                }
            }
        }


        private async Task ProcessIncomingData(MemoryStream ms, int scannerNumber)
        {

            using (var data = new StreamReader(ms, Encoding.UTF8))
            {
                // Scanner number 1 fills slot one, and any other number fills slot two.
                var results = DeserializeData(await data.ReadToEndAsync(), scannerNumber);
                if (results != null)
                {
                    if (scannerNumber == 1)
                    {
                        scanner1Barcode = results.OutData;
                        _logger.LogMessage("Scanner Barcode 1 Received: " + results.OutData);
                    }
                    else
                    {
                        scanner2Barcode = results.OutData;
                        _logger.LogMessage("Scanner Barcode 2 Received: " + results.OutData);
                    }
                    // This runs after every message, but the first message of a pair only fills
                    // its slot; evaluation happens once the other slot is filled too.
                    ProcessBarcodes();
                }
            }

        }

        /// <summary>
        /// Malformed XML makes Deserialize throw, and the exception travels up to the catch in
        /// SetupListener.
        /// </summary>
        private static CycleReport DeserializeData(string xmlString, int scannerNumber)
        {
            var xmlSerializer = new XmlSerializer(typeof(CycleReport));

            using (TextReader textReader = new StringReader(xmlString))
            {
                return (CycleReport)xmlSerializer.Deserialize(textReader);
            }
        }

        /// <summary>
        /// Evaluates whatever is currently in the two slots, for example values set through the
        /// interface barcode properties.
        /// </summary>
        public void ProcessManualMode()
        {
            ProcessBarcodes();
        }

        public void ProcessBarcodes()
        {
            if (!String.IsNullOrEmpty(scanner1Barcode) && !String.IsNullOrEmpty(scanner2Barcode))
            {
                // Scrubbing comes before archiving and comparing, so the archive and the event
                // arguments hold the trimmed values.
                scanner1Barcode = ScrubBarcode(scanner1Barcode);
                scanner2Barcode = ScrubBarcode(scanner2Barcode);
                scannerDataArchive.scannerOneData.Add(scanner1Barcode);
                scannerDataArchive.scannerTwoData.Add(scanner2Barcode);

                // The checks run in order: no-read, then match, then length, then numeric. Every
                // branch clears both slots, so each judged pair leaves the slots empty.
                if (IsNoRead())
                {
                    OnInvalidScanReceived(CreateInvalidArguments($"No read detected - Scanner 1: {scanner1Barcode} - Scanner 2: {scanner2Barcode}", "No Read"));
                    ClearBarcodes();
                }
                else if (IsMatch())
                {
                    // Only scanner 1's value is checked for length and digits. For example,
                    // 123456789 is valid, 12345678 fails the length check, and 12345678A fails the
                    // parse. int.TryParse with its default styles also accepts a leading sign, so
                    // -12345678 passes.
                    if (scanner1Barcode.Length == 9)
                    {
                        int result;
                        if (int.TryParse(scanner1Barcode, out result))
                        {
                            OnValidScanReceived(CreateValidArguments());

                            ClearBarcodes();
                        }
                        else
                        {
                            OnInvalidScanReceived(CreateInvalidArguments("Invalid tray barcode - contains non-numeric characters - Barcode: " + scanner1Barcode, "Invalid"));
                            ClearBarcodes();
                        }
                    }
                    else
                    {
                        OnInvalidScanReceived(CreateInvalidArguments("Invalid tray barcode - length does not equal (9) - Barcode: " + scanner1Barcode, "Invalid"));
                        ClearBarcodes();
                    }
                }
                else
                {
                    OnInvalidScanReceived(CreateInvalidArguments($"Invalid tray barcode - barcodes do not match - Scanner 1: {scanner1Barcode} - Scanner 2: {scanner2Barcode}", "Mismatch"));
                    ClearBarcodes();
                }
            }
        }

        /// <summary>
        /// The pair matches if the two codes are equal, if scanner 1's code appears anywhere in
        /// scanner two's history, or if scanner 2's code appears in scanner one's history. For
        /// example, after an earlier pair (A, B), a new pair (B, C) matches because B is in scanner
        /// two's history.
        /// </summary>
        private bool IsMatch()
        {
            if (scanner2Barcode == scanner1Barcode)
            {
                return true;
            }
            else if (scannerDataArchive.scannerTwoData.Find(s => s == scanner1Barcode) != null)
            {
                scannerDataArchive.scannerTwoData[0] = scanner1Barcode;
                return true;
            }
            else if (scannerDataArchive.scannerOneData.Find(s => s == scanner2Barcode) != null)
            {
                return true;
            }
            return false;
        }

        private bool IsNoRead()
        {
            // This is an exact, case-sensitive comparison made on the scrubbed values.
            if (scanner1Barcode == "NOREAD" || scanner2Barcode == "NOREAD")
            {
                return true;
            }
            return false;
        }

        private void ClearBarcodes()
        {
            scanner1Barcode = "";
            scanner2Barcode = "";
        }

        private InvalidScanReceivedEventArgs CreateInvalidArguments(string message, string status)
        {
            return new InvalidScanReceivedEventArgs(message, scanner1Barcode, scanner2Barcode, status);
        }

        private ValidScanReceivedEventArgs CreateValidArguments()
        {
            return new ValidScanReceivedEventArgs(scanner1Barcode, scanner1Barcode, scanner2Barcode);

        }

        /// <summary>
        /// Everything from the last backslash onward is cut off, so 123456789\01 becomes 123456789.
        /// A value with no backslash comes back unchanged, and one that starts with its only
        /// backslash comes back empty.
        /// </summary>
        private string ScrubBarcode(string barcode)
        {
            if (barcode.Length > 0)
            {
                if (barcode.Contains('\\')) return barcode.Substring(0, barcode.LastIndexOf('\\'));

            }
            return barcode;
        }

        #endregion
    }
}
