using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace TrayWasher.Tests
{
    /// <summary>
    /// An in-test ModBus TCP peer on a free loopback port: it takes any number of connections,
    /// records each request frame and sends back what Reply gives for it, if anything.
    /// </summary>
    public sealed class ModBusPeer : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<TcpClient> _clients = new List<TcpClient>();

        public BlockingCollection<byte[]> Requests { get; } = new BlockingCollection<byte[]>();
        public Func<byte[], byte[]> Reply { get; set; } = request => null;
        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public ModBusPeer()
        {
            _listener.Start();
            _ = Accept();
        }

        /// <summary>
        /// A reply frame to the request: its transaction id and unit, then the given PDU.
        /// </summary>
        public static byte[] Answer(byte[] request, params byte[] pdu)
        {
            var frame = new byte[7 + pdu.Length];
            Array.Copy(request, frame, 4);
            frame[5] = (byte)(pdu.Length + 1);
            frame[6] = request[6];
            pdu.CopyTo(frame, 7);
            return frame;
        }

        private async Task Accept()
        {
            try
            {
                while (true)
                {
                    var client = await _listener.AcceptTcpClientAsync();
                    lock (_clients)
                    {
                        _clients.Add(client);
                    }
                    _ = Serve(client.GetStream());
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        private async Task Serve(NetworkStream stream)
        {
            try
            {
                var header = new byte[7];
                while (await stream.ReadAtLeastAsync(header, header.Length, false) == header.Length)
                {
                    var frame = new byte[6 + (header[4] << 8 | header[5])];
                    header.CopyTo(frame, 0);
                    await stream.ReadExactlyAsync(frame, header.Length, frame.Length - header.Length);
                    Requests.Add(frame);
                    var reply = Reply(frame);
                    if (reply != null)
                    {
                        await stream.WriteAsync(reply);
                    }
                }
            }
            catch (Exception)
            {
                // The connection was closed.
            }
        }

        /// <summary>
        /// Goes away as a PLC that lost its network: the listener and every connection close.
        /// </summary>
        public void Dispose()
        {
            _listener.Stop();
            lock (_clients)
            {
                _clients.ForEach(client => client.Close());
            }
        }
    }
}
