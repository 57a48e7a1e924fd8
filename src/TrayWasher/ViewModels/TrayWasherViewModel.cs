/*
 * Drives one washer lane. Init registers the event handlers, loads the stored counters from the
 * middleware, and connects to the PLC; only after that connection succeeds does it start listeners
 * on both scanners. Each scan event increments the total and a status counter, stops the lane, and
 * then sends ActivateArm or DeactivateArm depending on whether the tray status equals
 * StatusThatArmPushes. Good scans are also checked with the middleware: CanTrayBeUsed runs first,
 * then ReturnTrayAtWasher. Changing the arm status takes two steps: the window stores a pending
 * value, and Apply copies it only after the credential dialog raises a validation event. Every log
 * line passes through AddToLog, which fills the size-limited list and raises MessageAdded for the
 * window.
 */
using Microsoft.Extensions.Options;
using Prism.Commands;
using Sentry;
using System;
using System.Net.WebSockets;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TrayWasher.Interfaces;
using TrayWasher.Models;
using TrayWasher.Models.Configuration;
using TrayWasher.Models.Events;
using TrayWasher.Models.Middleware;
using TrayWasher.Services;

namespace TrayWasher.ViewModels
{
    public class TrayWasherViewModel : ViewModelBase, ITrayWasherViewModel
    {
        #region Events
        public delegate void MessageLogAddedEventHandler(object sender, MessageLogAddedEventArgs e);
        public event MessageLogAddedEventHandler MessageAdded;

        public delegate void ResetCountEventHandler(object sender, EventArgs e);
        public event ResetCountEventHandler ResetCount;
        #endregion

        #region Properties
        /// <summary>
        /// Set only by the authentication event handlers. ApplyPushArmChanges reads it and then
        /// clears it, so one successful login covers exactly one Apply.
        /// </summary>
        public bool IsAuthenticated { get; private set; }

        /// <summary>
        /// Holds the value chosen in the window's drop-down. It reaches StatusThatArmPushes only
        /// through an authenticated ApplyPushArmChanges.
        /// </summary>
        private string PendingStatusThatArmPushes = "Good";

        private string _statusThatArmPushes = "Good";
        /// <summary>
        /// ShouldActivateArm compares this by exact string to each tray's status, for example
        /// "Good", "Duplicate" or a bad-scan status such as "Mismatch".
        /// </summary>
        public string StatusThatArmPushes
        {
            get => _statusThatArmPushes;
            set
            {
                SetProperty(ref _statusThatArmPushes, value);
            }
        }

        private int _totalCountOfNoRead = 0;
        public int TotalCountOfNoReads
        {
            get => _totalCountOfNoRead;
            set => SetProperty(ref _totalCountOfNoRead, value);
        }

        private int _totalCountOfMismatchedTrays = 0;
        public int TotalCountOfMismatchedTrays
        {
            get => _totalCountOfMismatchedTrays;
            set => SetProperty(ref _totalCountOfMismatchedTrays, value);
        }

        private int _totalCountOfDuplicateTrays = 0;
        public int TotalCountOfDuplicateTrays
        {
            get => _totalCountOfDuplicateTrays;
            set => SetProperty(ref _totalCountOfDuplicateTrays, value);
        }

        private int _totalCountOfGoodTrays = 0;
        public int TotalCountOfGoodTrays
        {
            get => _totalCountOfGoodTrays;
            set => SetProperty(ref _totalCountOfGoodTrays, value);
        }

        private int _totalCountOfTrays = 0;
        /// <summary>
        /// Goes up once per good or bad scan event, before any middleware call. A tray whose
        /// middleware check throws therefore counts here but in no status counter.
        /// </summary>
        public int TotalCountOfTrays
        {
            get => _totalCountOfTrays;
            set => SetProperty(ref _totalCountOfTrays, value);
        }

        private int _totalCountOfBadTrays;
        public int TotalCountOfBadTrays
        {
            get => _totalCountOfBadTrays;
            set => SetProperty(ref _totalCountOfBadTrays, value);
        }

        private string _barcode = "NO DATA";
        public string Barcode
        {
            get => _barcode;
            set => SetProperty(ref _barcode, value);
        }

        private string _scannerBarcode1 = "No Data";
        public string ScannerBarcode1
        {
            get => _scannerBarcode1;
            set => SetProperty(ref _scannerBarcode1, value);
        }

        private string _scannerBarcode2 = "No Data";
        public string ScannerBarcode2
        {
            get => _scannerBarcode2;
            set => SetProperty(ref _scannerBarcode2, value);
        }

        private string _statusMessage = "Establishing connections with scanners, please wait...";
        public string StatusMessage
        {
            get => _statusMessage;
            set => SetProperty(ref _statusMessage, value);
        }

        /// <summary>
        /// ARGB hex string bound to the barcode display. "#FF5AFF2E" is used for good scans and
        /// "#FFF31B1B" for every error and unusable tray.
        /// </summary>
        private string _barcodeColor = "#FF5AFF2E";
        public string BarcodeColor
        {
            get => _barcodeColor;
            set => SetProperty(ref _barcodeColor, value);
        }

        private string _lastBarcodeScanned = "No Data";
        public string LastBarcodeScanned
        {
            get => _lastBarcodeScanned;
            set => SetProperty(ref _lastBarcodeScanned, value);
        }

        private bool _isLogging;
        public bool IsLogging
        {
            get => _isLogging;
            set => SetProperty(ref _isLogging, value);
        }

        /// <summary>
        /// True while OnModBusException is reconnecting. AddToLog drops any message that is not
        /// forced while this is set.
        /// </summary>
        private bool _pauseLog;

        private DateTime? _lastBarcodeScannedDateTime;
        public DateTime? LastBarcodeScannedDateTime
        {
            get => _lastBarcodeScannedDateTime;
            set => SetProperty(ref _lastBarcodeScannedDateTime, value);
        }

        /// <summary>
        /// Created with a size limit of 500. AddToLog is the only code here that adds to it.
        /// </summary>
        private LimitedSizeObservableCollection<LogMessage> _logMessages = new LimitedSizeObservableCollection<LogMessage>(500);
        public LimitedSizeObservableCollection<LogMessage> LogMessages
        {
            get => _logMessages;
            set => SetProperty(ref _logMessages, value);
        }
        #endregion

        #region services
        private readonly IBarcodeScannerService _barcodeService;
        private readonly IModBusMasterService _modBusMasterService;
        private readonly IPLCService _controllerService;
        private readonly IAuthenticationViewModel _authenticationViewModel;
        private readonly ILogService _logger;
        private readonly IMiddlewareTrayWasherService _middlewareTrayWasherService;
        private readonly ScannerConfiguration _scannerConfig;
        #endregion

        public TrayWasherViewModel(
            IBarcodeScannerService barcodeService,
            IOptions<ScannerConfiguration> scannerConfig,
            IModBusMasterService modBusMasterService,
            IPLCService controllerService,
            IAuthenticationViewModel authenticationViewModel,
            ILogService logger,
            IMiddlewareTrayWasherService middlewareTrayWasherService)
        {
            _barcodeService = barcodeService;
            _modBusMasterService = modBusMasterService;
            _scannerConfig = scannerConfig.Value;
            _controllerService = controllerService;
            _authenticationViewModel = authenticationViewModel;
            _logger = logger;
            _middlewareTrayWasherService = middlewareTrayWasherService;
            // Runs synchronously in the constructor, so an exception from this call propagates out
            // of construction.
            _middlewareTrayWasherService.LogEvent(new LogEvent("AppStart"));
        }

        /// <summary>
        /// Save the edit on the arm push drop down and require authentication 
        /// </summary>
        public ICommand ApplyPushArmChangesCommand => new DelegateCommand<object>(ApplyPushArmChanges);
        /// <summary>
        /// CanProcessManualScan returns true unconditionally, so this command is always enabled.
        /// </summary>
        public ICommand ProcessCommand => new DelegateCommand<object>(ProcessManualScan, CanProcessManualScan);
        public ICommand DisplayResetCountsPopUpCommand => new DelegateCommand<object>(DisplayResetCountsPopUp);
        public ICommand ToggleDebugModeCommand => new DelegateCommand<object>(ToggleDebugMode);

        /// <summary>
        /// Toggle debug
        /// </summary>
        private void ToggleDebugMode(object obj)
        {
            // Sets the log4net level through ILogService. The change is logged unforced, so it is
            // dropped from the message list while _pauseLog is set.
            if (!_isLogging)
            {
                _logger.SetLoggingLevel(log4net.Core.Level.Off);
                AddToLog("Debug mode set to off...", false);
                _isLogging = false;
            }
            else
            {
                _logger.SetLoggingLevel(log4net.Core.Level.Debug);
                AddToLog("Debug mode set to on...", false);
                _isLogging = true;
            }
        }

        /// <summary>
        /// After user has authenticated set new push arm status
        /// </summary>
        private void ApplyPushArmChanges(object obj)
        {
            // ShowDialog blocks until the dialog closes. Meanwhile the authentication view model
            // raises its events, and OnUserValidated or OnUserInvalidated set IsAuthenticated, so
            // after this line the flag reflects the last attempt.
            var credentials = new CredentialsCheck(_authenticationViewModel);
            credentials.ShowDialog();

            if (IsAuthenticated)
            {
                StatusThatArmPushes = PendingStatusThatArmPushes;
            }

            // Cleared on every path, so the next Apply needs a fresh login.
            IsAuthenticated = false;
        }

        public void DisplayResetCountsPopUp(object obj)
        {
            // MainWindow handles this by asking for confirmation in a message box; only a Yes
            // answer calls ResetCounts.
            ResetCount?.Invoke(this, new EventArgs());
        }


        public void ResetCounts()
        {
            TotalCountOfTrays = 0;
            TotalCountOfGoodTrays = 0;
            TotalCountOfBadTrays = 0;
            TotalCountOfDuplicateTrays = 0;
            TotalCountOfMismatchedTrays = 0;
            TotalCountOfNoReads = 0;
            // The middleware call runs off the calling thread and is not awaited. The counters are
            // already zero whether or not the log call succeeds.
            Task.Run(() => {
                _middlewareTrayWasherService.LogEvent(new LogEvent("ResetCounts"));
            });
        }

        /// <summary>
        /// Message added event
        /// </summary>
        public virtual void OnMessageLogAdded(MessageLogAddedEventArgs e)
        {
            MessageAdded?.Invoke(this, e);
        }

        /// <summary>
        /// Allow user to input a barcode manually
        /// </summary>
        private void ProcessManualScan(object context)
        {
            // The typed values are copied into the service, which processes them while its manual
            // flag is set. The flag is cleared again afterwards.
            _barcodeService.IsManualMode = true;
            _barcodeService.Scanner1BarCode = ScannerBarcode1;
            _barcodeService.Scanner2BarCode = ScannerBarcode2;

            _barcodeService.ProcessManualMode();

            _barcodeService.IsManualMode = false;
        }

        private bool CanProcessManualScan(object context)
        {
            return true;
        }

        /// <summary>
        /// Change set for push arm
        /// </summary>
        /// <param name="newStatus"></param>
        public void ChangePendingStatusThatArmPushes(string newStatus)
        {
            PendingStatusThatArmPushes = newStatus;
        }

        public void Init()
        {
            // The handlers are registered before any connection is made, so scanner and ModBus
            // events raised during connection are already handled.
            RegisterEvents();
            SetupCounters();

            var connected = ConnectToTrayWasher();

            // When the PLC connection fails, no scanner listener is started here. Only the ModBus
            // reconnect path starts them later.
            if (connected)
                ConnectAndListenToScanners();
        }

        private void SetupCounters()
        {
            // Counts are added onto the current values, and unrecognised status names are skipped.
            // For example, Good 5, Duplicate 2 and Mismatch 1 set the total to 5 + 2 + 1 = 8.
            var result = _middlewareTrayWasherService.GetCounters();
            foreach (var tray in result.AllTrayCounts)
            {
                if (tray.TrayStatusName == "Good")
                {
                    TotalCountOfGoodTrays = tray.Count;
                    TotalCountOfTrays += TotalCountOfGoodTrays;
                }
                else if (tray.TrayStatusName == "Duplicate")
                {
                    TotalCountOfDuplicateTrays = tray.Count;
                    TotalCountOfTrays += TotalCountOfDuplicateTrays;
                }
                else if (tray.TrayStatusName == "Invalid")
                {
                    TotalCountOfBadTrays += tray.Count;
                    TotalCountOfTrays += TotalCountOfBadTrays;
                }
                else if (tray.TrayStatusName == "Mismatch")
                {
                    TotalCountOfMismatchedTrays = tray.Count;
                    TotalCountOfTrays += TotalCountOfMismatchedTrays;
                }
                else if (tray.TrayStatusName == "No Read")
                {
                    TotalCountOfNoReads = tray.Count;
                    TotalCountOfTrays += TotalCountOfNoReads;
                }
            }
        }

        /// <summary>
        /// Connect to the tray washer controller
        /// </summary>
        private bool ConnectToTrayWasher()
        {
            try
            {
                _controllerService.Connect(_scannerConfig.ModBusIPAddress, _scannerConfig.ModBusPort);
                // Connect and the initial StartDoNothing lane state are in the same try block. A
                // failure in either returns false, is logged with force and is sent to Sentry.
                _controllerService.UpdateControllerTrayStatus((int)LaneStatus.StartDoNothing);
                AddToLog("Successfully connected to tray washer...", true);

                return true;
            }
            catch (Exception e)
            {
                AddToLog("Error while trying to connect to tray washer - " + e.Message, true);
                SentrySdk.CaptureException(e);
            }

            return false;
        }

        private void ConnectAndListenToScanners()
        {
            // The ids 1 and 2 correspond to ScannerBarcode1 and ScannerBarcode2.
            _barcodeService.ConnectAndSetupListener(_scannerConfig.Scanner1_WS_Address, 1);
            _barcodeService.ConnectAndSetupListener(_scannerConfig.Scanner2_WS_Address, 2);
        }

        private void DisableScanning()
        {
            LogCounts("ScanningDisabled");
            _barcodeService.IsScanning = false;
        }

        private void EnableScanning()
        {
            LogCounts("ScanningEnabled");
            _barcodeService.IsScanning = true;
        }

        private void DisconnectSockets()
        {
            // Only sockets in the Open state are aborted; sockets in any other state are left as
            // they are.
            foreach (var scanner in _barcodeService.ScannerSockets)
            {
                if (scanner.Socket.State == WebSocketState.Open)
                {
                    scanner.Socket.Abort();
                }
            }
        }

        private void SetStatusMessage(string message)
        {
            StatusMessage = message;
        }

        private void RegisterEvents()
        {
            _authenticationViewModel.UserIsValidated += OnUserValidated;
            _authenticationViewModel.UserIsInvalidated += OnUserInvalidated;

            _barcodeService.ValidScanReceived += OnGoodScanReceived;
            _barcodeService.InValidScanReceived += OnBadScanReceived;
            _barcodeService.ScannerConnected += OnScannerInfoReceived;
            _barcodeService.ErrorEventOccurred += OnErrorOccurred;

            _modBusMasterService.OnException += OnModBusException;
        }

        /// <summary>
        /// On successful authentication
        /// </summary>
        private void OnUserValidated(object sender, UserIsValidatedEventArgs e)
        {
            LogCounts("ValidatedUser");
            if (e.Validated)
            {
                IsAuthenticated = true;
            }
        }

        /// <summary>
        /// On Failed attempt
        /// </summary>
        private void OnUserInvalidated(object sender, UserIsInvalidatedEventArgs e)
        {
            LogCounts("InvalidatedUser");
            IsAuthenticated = false;
        }

        /// <summary>
        /// Async void: the caller gets control back at the first await while the retries continue.
        /// Each attempt waits 1000 ms, and a failed attempt waits a further 2000 ms. Ten failures
        /// therefore take about 10 × 3 s = 30 s plus connect time.
        /// </summary>
        private async void OnModBusException(ushort id, byte unit, byte function, byte exception)
        {
            LogCounts("ModBusException");
            // PLC Connection 
            if (exception == ModBusMasterService.excExceptionConnectionLost || exception == ModBusMasterService.excExceptionTimeout)
            {
                // Only the connection-lost and timeout codes reach this reconnect path; every
                // code, these included, is also logged below as a general ModBus exception.
                // Non-forced log lines are suppressed until reconnected.
                _pauseLog = true;

                DisableScanning();
                DisconnectSockets();

                var retryCount = 10;
                var currentTry = 0;
                var interval = 2000;
                var connected = false;

                AddToLog("Connection lost - attempting to reconnect...", true);

                while (currentTry < retryCount)
                {
                    await Task.Delay(1000);

                    AddToLog($"Connection retry attempt {currentTry + 1}...", true);
                    currentTry++;

                    connected = ConnectToTrayWasher();

                    if (!connected)
                    {
                        AddToLog($"Waiting {interval} milliseconds before next retry...", true);
                        await Task.Delay(interval);
                    } else
                    {
                        // Logging and scanning resume, and the scanner listeners are rebuilt
                        // because DisconnectSockets aborted them.
                        _pauseLog = false;
                        EnableScanning();
                        ConnectAndListenToScanners();
                        break;
                    }
                }

                // After ten failures, _pauseLog stays true and scanning stays disabled; no further
                // automatic retry is started from here.
                if (!connected)
                {
                    AddToLog("Connection to PLC was lost - unable to connect...", true);
                }
            }

            // General
            AddToLog($"Exception occurred communicating with ModBus {id} - {unit} - {function} - {exception}", true);
        }

        private void OnErrorOccurred(object sender, TrayWasherErrorEventArgs e)
        {
            // Takes the error path: no counter changes, the display turns red, the barcode shows
            // the status, and the lane is set to Invalid.
            LogCounts("Error");
            var message = "Error occurred: " + e.ErrorMessage;

            SetBarcodeDisplayColor("#FFF31B1B");
            Barcode = e.Status;
            SetStatusMessage(message);

            AddToLog(message, false);
            _controllerService.UpdateControllerTrayStatus((int)LaneStatus.Invalid);
        }

        /// <summary>
        /// Sends a snapshot of the five status counters, without the total, synchronously to the
        /// middleware. A failure is only written, unforced, to the message list and does not reach
        /// the caller.
        /// </summary>
        private void LogCounts(string type = null)
        {
            try
            {
                // A null type is logged as "TrayCounts".
                var eventMessage = new LogEvent(type ?? "TrayCounts");
                eventMessage.EventValues.Add(new EventValueDto { Name = "GoodCount", IntValue = _totalCountOfGoodTrays });
                eventMessage.EventValues.Add(new EventValueDto { Name = "InvalidCount", IntValue = _totalCountOfBadTrays });
                eventMessage.EventValues.Add(new EventValueDto { Name = "MismatchCount", IntValue = _totalCountOfMismatchedTrays });
                eventMessage.EventValues.Add(new EventValueDto { Name = "DuplicateCount", IntValue = _totalCountOfDuplicateTrays });
                eventMessage.EventValues.Add(new EventValueDto { Name = "No ReadCount", IntValue = _totalCountOfNoRead });
                _middlewareTrayWasherService.LogEvent(eventMessage);
            }
            catch (Exception e)
            {
                AddToLog(e.Message, false);
            }
        }

        private void SetBarcodeDisplayColor(string color)
        {
            BarcodeColor = color;
        }

        private void OnScannerInfoReceived(object sender, ScannerConnectEventArgs e)
        {
            // Failure is detected by an exact match on the message "Could not connect". In that
            // case scanning stops, open sockets are aborted and the lane goes Invalid, and the
            // message text is not added to the log.
            if (e.Message != "Could not connect")
            {
                SetStatusMessage(e.StatusMessage);
                AddToLog(e.Message ?? "", false);
            }
            else
            {
                SetStatusMessage(e.StatusMessage);
                DisableScanning();
                DisconnectSockets();

                _controllerService.UpdateControllerTrayStatus((int)LaneStatus.Invalid);
            }
        }

        private void IncrementTotalCounter()
        {
            TotalCountOfTrays++;
        }

        private void IncrementGoodTrayCount()
        {
            TotalCountOfGoodTrays++;
        }

        private void IncrementDuplicateTrayCount()
        {
            TotalCountOfDuplicateTrays++;
        }

        private void IncrementMismatchTrayCount()
        {
            TotalCountOfMismatchedTrays++;
        }

        private void IncrementNoReadTrayCount()
        {
            TotalCountOfNoReads++;
        }

        private void IncrementBadTrayCount()
        {
            TotalCountOfBadTrays++;
        }

        private void OnGoodScanReceived(object sender, ValidScanReceivedEventArgs e)
        {
            IncrementTotalCounter();
            // The lane is stopped before the middleware is consulted. A later arm or Invalid
            // update decides what happens to the tray.
            _controllerService.UpdateControllerTrayStatus((int)LaneStatus.StopbeginPoll);

            try
            {
                // False means the middleware rejected the barcode. The tray is then counted as a
                // duplicate and the arm is evaluated against "Duplicate".
                var canTrayBeUsed = _middlewareTrayWasherService.CanTrayBeUsed(e.Barcode);

                if (!canTrayBeUsed)
                {
                    IncrementDuplicateTrayCount();
                    ProcessUnusableTray("Duplicate");
                    ShouldActivateArm("Duplicate");
                    Task.Run(() => {
                        _middlewareTrayWasherService.LogEvent(new LogEvent("Duplicate", "barcode", e.Barcode));
                    });
                    return;
                }

                Task.Run(() => {
                    _middlewareTrayWasherService.LogEvent(new LogEvent("Good", "barcode", e.Barcode));
                });

                // On false, OnErrorOccurred has already shown the error and set the lane Invalid.
                // The Good counter and the arm are left untouched, although the "Good" log event
                // above has already been queued.
                if (!ProcessUsableTray(e))
                    return;
                UpdateUIForGoodScan(e);
                ShouldActivateArm("Good");
            }
            catch (Exception ex)
            {
                // An exception in either middleware call lands here, sets the lane Invalid and
                // leaves every status counter unchanged.
                SetBarcodeDisplayColor("#FFF31B1B");
                SetStatusMessage("Error communicating with NAV...");
                Barcode = "Error";
                AddToLog("Error occurred while communicating with NAV.  Please process " + e.Barcode + " manually or try again...", false);
                AddToLog(ex.Message ?? "", false);

                _controllerService.UpdateControllerTrayStatus((int)LaneStatus.Invalid);
                SentrySdk.CaptureException(ex);
            }
        }

        private void UpdateUIForGoodScan(ValidScanReceivedEventArgs e)
        {
            // This is the only place the Good counter rises, after the middleware accepted the
            // tray's return.
            IncrementGoodTrayCount();
            Barcode = "GOOD";
            SetBarcodeDisplayColor("#FF5AFF2E");
            SetStatusMessage("Tray scanned successfully");
            ScannerBarcode2 = e.Scanner2Barcode;
            ScannerBarcode1 = e.Scanner1Barcode;
            AddToLog("Barcode " + e.Barcode + " successfully scanned", false);
        }

        private void OnBadScanReceived(object sender, InvalidScanReceivedEventArgs e)
        {
            // The log event is built from the raw scan before any counter changes, and it is sent
            // without waiting.
            var logEvent = new LogEvent(e.Status);
            logEvent.EventValues.Add(new EventValueDto("barcode1", e.Scanner1Barcode));
            logEvent.EventValues.Add(new EventValueDto("barcode2", e.Scanner2Barcode));

            Task.Run(() => {
                _middlewareTrayWasherService.LogEvent(logEvent);
            });

            IncrementTotalCounter();
            _controllerService.UpdateControllerTrayStatus((int)LaneStatus.StopbeginPoll);

            // Increment the bad count
            if (e.Status == "Mismatch")
            {
                IncrementMismatchTrayCount();
            }
            else if (e.Status == "Invalid")
            {
                IncrementBadTrayCount();
            }
            else if (e.Status == "No Read")
            {
                IncrementNoReadTrayCount();
            }

            // The arm decision is sent before the display is updated.
            ShouldActivateArm(e.Status);
            ProcessUnusableTray(e.Status);
            UpdateUIForBadScan(e);
        }

        private void UpdateUIForBadScan(InvalidScanReceivedEventArgs e)
        {
            SetStatusMessage("INVALID - " + e.Message);
            SetBarcodeDisplayColor("#FFF31B1B");
            Barcode = e.Status;
            ScannerBarcode2 = e.Scanner2Barcode;
            ScannerBarcode1 = e.Scanner1Barcode;
            AddToLog(e.Message, false);
        }

        private void AddToLog(string message, bool forceMessage)
        {
            // Forced messages bypass the pause. Each accepted message is also written to the
            // logger with a "Console " prefix, and MessageAdded lets the window scroll to it.
            if (!_pauseLog || forceMessage)
            {
                var logMessage = new LogMessage(message);
                LogMessages.Add(logMessage);

                OnMessageLogAdded(new MessageLogAddedEventArgs(logMessage));
                _logger.LogMessage("Console " + message);
            }
        }

        private void ProcessUnusableTray(string status)
        {
            AddToLog("Unusable Tray: " + status, false);
            // LastBarcodeScanned is set to the status, not the barcode, so the last field shows,
            // for example, "Duplicate".
            LastBarcodeScanned = status;
            Barcode = status;
            SetBarcodeDisplayColor("#FFF31B1B");
        }

        private bool ProcessUsableTray(ValidScanReceivedEventArgs e)
        {
            // A failed return goes through the error path, which sets the lane to Invalid, and
            // the tray is not handled as Good.
            var success = _middlewareTrayWasherService.ReturnTrayAtWasher(e.Barcode);

            if (!success)
            {
                // Sends this failure through the shared error path, which turns the display red
                // and sets the lane Invalid.
                OnErrorOccurred(this, new TrayWasherErrorEventArgs("INVALID", "Failed to post tray status/data to NAV"));
                return false;
            }

            LastBarcodeScanned = "GOOD";
            return true;
        }

        private void ShouldActivateArm(string currentTrayStatus)
        {
            // The comparison is exact and case-sensitive. With "Good" configured, a "Duplicate"
            // tray gets DeactivateArm and a "Good" tray gets ActivateArm, so every handled tray
            // sends one of the two.
            if (StatusThatArmPushes == currentTrayStatus)
            {
                _controllerService.UpdateControllerTrayStatus((int)LaneStatus.ActivateArm);
            }
            else
            {
                _controllerService.UpdateControllerTrayStatus((int)LaneStatus.DeactivateArm);
            }
        }
    }
}
