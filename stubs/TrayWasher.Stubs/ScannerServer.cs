// Stand-in for the two barcode scanners: WebSocket endpoints /scanner/1 and /scanner/2 that send
// their clients a cycle report for each read typed on the console.
using System;
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TrayWasher.Stubs
{
    public class ScannerServer
    {
        #region Fields
        /// <summary>
        /// Each connected client, with the number of the scanner it listens to.
        /// </summary>
        private readonly ConcurrentDictionary<WebSocket, int> _clients = new ConcurrentDictionary<WebSocket, int>();
        #endregion

        #region Methods

        public void Map(WebApplication app)
        {
            app.UseWebSockets();
            app.Map("/scanner/{scannerNumber:int}", Listen);
        }

        /// <summary>
        /// Keeps one client connected until it closes.
        /// </summary>
        private async Task Listen(HttpContext context, int scannerNumber)
        {
            if (!context.WebSockets.IsWebSocketRequest)
            {
                context.Response.StatusCode = StatusCodes.Status400BadRequest;
                return;
            }

            using var socket = await context.WebSockets.AcceptWebSocketAsync();
            _clients[socket] = scannerNumber;
            Console.WriteLine($"Scanner {scannerNumber}: client connected");
            try
            {
                var buffer = new byte[1024];
                while ((await socket.ReceiveAsync(buffer, CancellationToken.None)).MessageType != WebSocketMessageType.Close)
                {
                }
                await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
            }
            catch (WebSocketException)
            {
                // The client went away without a close frame.
            }
            finally
            {
                _clients.TryRemove(socket, out _);
                Console.WriteLine($"Scanner {scannerNumber}: client disconnected");
            }
        }

        /// <summary>
        /// Sends every client of the scanner a cycle report whose outData is the code read.
        /// </summary>
        public async Task Read(int scannerNumber, string code)
        {
            var report = Encoding.UTF8.GetBytes($"<cycleReport><outData>{SecurityElement.Escape(code)}</outData></cycleReport>");
            foreach (var client in _clients)
            {
                if (client.Value == scannerNumber && client.Key.State == WebSocketState.Open)
                {
                    await client.Key.SendAsync(report, WebSocketMessageType.Text, true, CancellationToken.None);
                }
            }
            Console.WriteLine($"Scanner {scannerNumber}: read {code}");
        }
        #endregion
    }
}
