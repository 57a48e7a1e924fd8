// Stand-in for the washer's PLC: a ModBus TCP device that takes writes of single registers
// (function 6) and reads of holding or input registers (functions 3 and 4) on one register bank.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace TrayWasher.Stubs
{
    public class PlcDevice
    {
        #region Fields
        private const byte WriteSingleRegister = 6;
        private const byte ReadHoldingRegisters = 3;
        private const byte ReadInputRegisters = 4;
        private const byte IllegalFunction = 1;

        private readonly ushort[] _registers = new ushort[ushort.MaxValue + 1];
        private readonly TcpListener _listener;
        #endregion

        #region Constructors
        public PlcDevice(IPAddress address, int port)
        {
            _listener = new TcpListener(address, port);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Accepts connections until the process ends; the program opens two.
        /// </summary>
        public async Task Run()
        {
            _listener.Start();
            while (true)
            {
                var client = await _listener.AcceptTcpClientAsync();
                _ = Serve(client);
            }
        }

        private async Task Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var header = new byte[7];
                try
                {
                    // MBAP header: transaction id, protocol id, length of unit id and PDU, unit id.
                    while (await stream.ReadAtLeastAsync(header, header.Length, false) == header.Length)
                    {
                        var pdu = new byte[(header[4] << 8 | header[5]) - 1];
                        await stream.ReadExactlyAsync(pdu);
                        var reply = Answer(pdu);
                        var frame = new byte[7 + reply.Length];
                        Array.Copy(header, frame, 4);
                        frame[4] = (byte)((reply.Length + 1) >> 8);
                        frame[5] = (byte)(reply.Length + 1);
                        frame[6] = header[6];
                        reply.CopyTo(frame, 7);
                        await stream.WriteAsync(frame);
                    }
                }
                catch (IOException)
                {
                    // The program closed the connection.
                }
            }
        }

        /// <summary>
        /// Answers one request PDU (function code, then big-endian address and value or count).
        /// </summary>
        private byte[] Answer(byte[] pdu)
        {
            var address = (ushort)(pdu[1] << 8 | pdu[2]);
            var value = (ushort)(pdu[3] << 8 | pdu[4]);
            switch (pdu[0])
            {
                case WriteSingleRegister:
                    lock (_registers)
                    {
                        _registers[address] = value;
                    }
                    Console.WriteLine($"PLC: register {address} = {value}");
                    return pdu;
                case ReadHoldingRegisters:
                case ReadInputRegisters:
                    var reply = new byte[2 + value * 2];
                    reply[0] = pdu[0];
                    reply[1] = (byte)(value * 2);
                    lock (_registers)
                    {
                        for (var i = 0; i < value; i++)
                        {
                            reply[2 + i * 2] = (byte)(_registers[(ushort)(address + i)] >> 8);
                            reply[3 + i * 2] = (byte)_registers[(ushort)(address + i)];
                        }
                    }
                    return reply;
                default:
                    return new[] { (byte)(pdu[0] | 0x80), IllegalFunction };
            }
        }
        #endregion
    }
}
