/*
 * Runs BarcodeScannerService against an in-test WebSocket host that plays both scanners. Each
 * accepted socket is published by scanner number, and the tests send cycle reports through it. The
 * service's events complete task sources, which the asserts await with a ten-second limit. xUnit
 * builds a new instance for each test, so the service, sockets and task sources start fresh.
 * DisposeAsync clears IsScanning, releases the held server sockets so they close normally, and
 * stops the host.
 */
using System;
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using TrayWasher.Interfaces;
using TrayWasher.Models.Events;
using TrayWasher.Services;
using Xunit;

namespace TrayWasher.Tests
{
    /// <summary>
    /// BarcodeScannerService against two in-test scanners at /scanner/1 and /scanner/2.
    /// </summary>
    public class BarcodeScannerServiceTests : IAsyncLifetime
    {
        /// <summary>
        /// Bounds every wait, so a missing event fails the test instead of hanging it.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        private readonly BarcodeScannerService _scanner = new BarcodeScannerService(new LogService());
        /// <summary>
        /// One source per scanner number, created by whichever side comes first, the server
        /// accepting or the test sending, so both sides share it.
        /// </summary>
        private readonly ConcurrentDictionary<int, TaskCompletionSource<WebSocket>> _scannerSockets = new();
        /// <summary>
        /// Each server handler waits on this after accepting, which keeps its socket open until
        /// DisposeAsync completes it.
        /// </summary>
        private readonly TaskCompletionSource _closing = new();
        private readonly TaskCompletionSource<string> _valid = new();
        private readonly TaskCompletionSource<TrayWasherErrorEventArgs> _error = new();
        private HttpPeer _scanners;

        public async Task InitializeAsync()
        {
            _scanners = await HttpPeer.Start(AcceptScannerClient);
            // TrySetResult, because an event may fire more than once and a second SetResult would
            // throw.
            _scanner.ValidScanReceived += (sender, e) => _valid.TrySetResult(e.Barcode);
            _scanner.ErrorEventOccurred += (sender, e) => _error.TrySetResult(e);
        }

        private async Task AcceptScannerClient(HttpContext context)
        {
            var socket = await context.WebSockets.AcceptWebSocketAsync();
            // The path is /scanner/N, so splitting on '/' gives "", "scanner" and "N", and index 2
            // is the number. A second connection for the same number would throw here.
            ScannerSocket(int.Parse(context.Request.Path.Value.Split('/')[2])).SetResult(socket);
            await _closing.Task;
            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
        }

        private TaskCompletionSource<WebSocket> ScannerSocket(int scannerNumber) =>
            _scannerSockets.GetOrAdd(scannerNumber, _ => new TaskCompletionSource<WebSocket>());

        private Task Connect(int scannerNumber) =>
            _scanner.ConnectAndSetupListener(_scanners.Url.Replace("http:", "ws:") + "scanner/" + scannerNumber, scannerNumber);

        private async Task Send(int scannerNumber, string message)
        {
            // Sends only once that scanner's client has been accepted.
            var socket = await ScannerSocket(scannerNumber).Task.WaitAsync(Timeout);
            await socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, CancellationToken.None);
        }

        private static string Report(string outData) => $"<cycleReport><outData>{outData}</outData></cycleReport>";

        [Fact]
        public async Task BothScannersReadingTheSameTrayGiveAValidScan()
        {
            var ready = new TaskCompletionSource();
            _scanner.ScannerConnected += (sender, e) =>
            {
                // Reads are sent only after the service reports "Scanners ready...", which the
                // test awaits after starting both connections.
                if (e.Message == "Scanners ready...") ready.TrySetResult();
            };

            // The connect tasks are not awaited, because the drop test shows that such a task ends
            // only when its listener ends.
            _ = Connect(1);
            _ = Connect(2);
            await ready.Task.WaitAsync(Timeout);
            await Send(1, Report("123456789"));
            await Send(2, Report("123456789"));

            Assert.Equal("123456789", await _valid.Task.WaitAsync(Timeout));
        }

        [Fact]
        public async Task AMessageThatIsNotXmlIsReportedAndTheNextReportIsHandled()
        {
            ((IBarcodeScannerService)_scanner).Scanner2BarCode = "123456789";

            // Scanner 2's code is preset, so one good report on scanner 1 completes a matching
            // pair without a second connection.
            _ = Connect(1);
            await Send(1, "not xml");
            // Text that is not XML raises an error with status "Socket Error", yet the listener
            // keeps reading, as the next report proves.
            Assert.Equal("Socket Error", (await _error.Task.WaitAsync(Timeout)).Status);
            await Send(1, Report("123456789"));

            Assert.Equal("123456789", await _valid.Task.WaitAsync(Timeout));
        }

        [Fact]
        public async Task AnAddressWithNothingListeningIsReportedAsAnError()
        {
            // With nothing on the port the call returns, and the error it raises carries the
            // status "Error".
            await _scanner.ConnectAndSetupListener($"ws://127.0.0.1:{HttpPeer.FreePort()}/scanner/1", 1);

            Assert.Equal("Error", (await _error.Task.WaitAsync(Timeout)).Status);
        }

        [Fact]
        public async Task AScannerThatDropsTheConnectionEndsItsListener()
        {
            var connected = new TaskCompletionSource();
            _scanner.ScannerConnected += (sender, e) =>
            {
                if (e.Message.StartsWith("Successfully connected")) connected.TrySetResult();
            };
            // A separate host accepts the socket, waits for the service's "Successfully connected"
            // message and then aborts the connection without a close frame.
            await using var scanner = await HttpPeer.Start(async context =>
            {
                await context.WebSockets.AcceptWebSocketAsync();
                await connected.Task;
                context.Abort();
            });

            // The call must end once the socket drops, so it is awaited with the timeout. The
            // error it raises carries the status "Socket Error".
            await _scanner.ConnectAndSetupListener(scanner.Url.Replace("http:", "ws:") + "scanner/1", 1).WaitAsync(Timeout);

            Assert.Equal("Socket Error", (await _error.Task.WaitAsync(Timeout)).Status);
        }

        public async Task DisposeAsync()
        {
            // IsScanning is cleared first. Then _closing lets each held server handler send its
            // close frame, and only after that is the host disposed.
            _scanner.IsScanning = false;
            _closing.SetResult();
            await _scanners.DisposeAsync();
        }
    }
}
