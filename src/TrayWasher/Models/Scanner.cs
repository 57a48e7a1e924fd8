using System.Net.WebSockets;

namespace TrayWasher.Models
{
    /// <summary>
    /// One connected scanner and its WebSocket.
    /// </summary>
    public class Scanner
    {
        public int ScannerNumber { get; }

        public ClientWebSocket Socket { get; }

        public Scanner(int scannerNumber, ClientWebSocket socket)
        {
            ScannerNumber = scannerNumber;
            Socket = socket;
        }
    }
}
