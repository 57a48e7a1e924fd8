using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Linq;
using TrayWasher.Interfaces;

namespace TrayWasher.Services
{
	/// <summary>
	/// ModBus protocol master for TCP/IP.
	/// </summary>
	public class ModBusMasterService : IModBusMasterService
    {
        // Constants
        private const byte fctReadCoil = 1;
        private const byte fctReadHoldingRegister = 3;
        private const byte fctReadInputRegister = 4;
        private const byte fctWriteSingleCoil = 5;
        private const byte fctWriteSingleRegister = 6;
        private const byte fctWriteMultipleCoils = 15;
        private const byte fctReadWriteMultipleRegister = 23;

        public const byte excIllegalFunction = 1;
        public const byte excIllegalDataAdr = 2;
        public const byte excIllegalDataVal = 3;
        public const byte excSlaveDeviceFailure = 4;
        public const byte excAck = 5;
        public const byte excSlaveIsBusy = 6;
        public const byte excGatePathUnavailable = 10;
        /// <summary>
        /// 253 to 255 are not codes a Modbus device returns. This class raises 254 itself when a
        /// socket fails.
        /// </summary>
        public const byte excExceptionNotConnected = 253;
        public const byte excExceptionConnectionLost = 254;
        public const byte excExceptionTimeout = 255;

        /// <summary>
        /// A Modbus exception reply echoes the function code with the high bit set, e.g. 3 comes
        /// back as 131. Subtracting 128 recovers the requested function.
        /// </summary>
        private const byte excExceptionOffset = 128;
        private const byte excSendFailed = 100;

        // Variables
        private static ushort _timeout = 500;
        private static ushort _refresh = 10;
        /// <summary>
        /// These fields are static, so timeout, refresh, connected and NoSyncConnection are shared
        /// by every instance in the process. Connecting one instance changes what the others
        /// report.
        /// </summary>
        private static bool _connected = false;
        private static bool _no_sync_connection = false;

        /// <summary>
        /// tcpAsyCl carries requests whose replies arrive later through OnResponseData, each read
        /// into a buffer of its own. tcpSynCl does blocking request and reply for reads that
        /// return a value, into its own receive buffer.
        /// </summary>
        private Socket tcpAsyCl;
        private Socket tcpSynCl;

        private byte[] tcpSynClBuffer = new byte[2048];

        /// <summary>
        /// Response data event.
        /// </summary>
        public delegate void ResponseData(ushort id, byte unit, byte function, byte[] data);
        public event ResponseData OnResponseData;

        /// <summary>
        /// Exception data event.
        /// </summary>
        public delegate void ExceptionData(ushort id, byte unit, byte function, byte exception);
        public event ExceptionData OnException;

        /// <summary>
        /// Timeout in milliseconds.
        /// </summary>
        public ushort timeout
        {
            set { _timeout = value; }
            get { return _timeout; }
        }

        /// <summary>
        /// Refresh rate in milliseconds.
        /// </summary>
        public ushort refresh
        {
            set { _refresh = value; }
            get { return _refresh; }
        }

        /// <summary>
        /// Is the sync connection in use.
        /// </summary>
        public bool NoSyncConnection
        {
            get { return _no_sync_connection; }
        }

        /// <summary>
        /// Socket connection state.
        /// </summary>
        public bool connected
        {
            get { return _connected; }
        }
        public ModBusMasterService()
        {
        }

        public ModBusMasterService(string ip, int port)
        {
            Connect(ip, port, false);
        }

        /// <summary>
        /// Connect to host.
        /// </summary>
        /// <param name="ip">IP.</param>
        /// <param name="port">Port.</param>
        /// <param name="no_sync_connection">Using the sync connection.</param>
        public void Connect(string ip, int port, bool no_sync_connection)
        {
            try
            {
                _no_sync_connection = no_sync_connection;

                // A host name is resolved, and its first address is used whatever the address
                // family.
                if (!IPAddress.TryParse(ip, out IPAddress address))
                {
                    ip = Dns.GetHostEntry(ip).AddressList[0].ToString();
                }

                tcpAsyCl = new Socket(IPAddress.Parse(ip).AddressFamily, SocketType.Stream, ProtocolType.Tcp); //New asyn socket
                tcpAsyCl.Connect(new IPEndPoint(IPAddress.Parse(ip), port));
                // The timeouts are applied after connecting, so they bound sends and receives but
                // not the connect itself. Changing timeout later does not affect sockets already
                // open.
                tcpAsyCl.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, _timeout);
                tcpAsyCl.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, _timeout);
                tcpAsyCl.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Debug, 1);

                //Create sync socket if activated
                if (!_no_sync_connection)
                {
                    tcpSynCl = new Socket(IPAddress.Parse(ip).AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    tcpSynCl.Connect(new IPEndPoint(IPAddress.Parse(ip), port));
                    tcpSynCl.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, _timeout);
                    tcpSynCl.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, _timeout);
                    tcpSynCl.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Debug, 1);
                }

                _connected = true;
            }
            catch (Exception ex)
            {
                _connected = false;
                throw ex;
            }
        }

        /// <summary>
        /// Disconnect from host.
        /// </summary>
        public void Disconnect()
        {
            this.Dispose();
            _connected = false;
        }

        ~ModBusMasterService()
        {   
            this.Dispose();
        }

        /// <summary>
        /// Shutdown errors are ignored so Close still runs. Both fields are nulled before the
        /// sockets close, so CallException and the callbacks that the close completes return early.
        /// </summary>
        public void Dispose()
        {
            var tcpAsyCl = this.tcpAsyCl;
            var tcpSynCl = this.tcpSynCl;
            this.tcpAsyCl = null;
            this.tcpSynCl = null;

            if (tcpAsyCl != null)
            {
                if (tcpAsyCl.Connected)
                {
                    try
                    {
                        tcpAsyCl.Shutdown(SocketShutdown.Both);
                    }
                    catch
                    {
                        // ignored
                    }
                }
                tcpAsyCl.Close();
            }
            
            if (tcpSynCl != null)
            {
                if (tcpSynCl.Connected)
                {
                    try
                    {
                        tcpSynCl.Shutdown(SocketShutdown.Both);
                    }
                    catch
                    {
                        // ignored
                    }
                }
                tcpSynCl.Close();
            }
        }

        /// <summary>
        /// Returns without raising the event when a needed socket is missing. A lost connection
        /// closes both sockets and clears their references, so later failures raise nothing until
        /// Connect runs again.
        /// </summary>
        internal void CallException(ushort id, byte unit, byte function, byte exception)
        {
            //No socket created
            if (tcpAsyCl == null || (tcpSynCl == null && !_no_sync_connection))
                return;

            //Connection lost with host
            if (exception == excExceptionConnectionLost)
            {
                Dispose();
            }

            if (OnException != null)
                OnException(id, unit, function, exception);
        }

        /// <summary>
        /// Swap a unsigned 16-Bit integer.
        /// </summary>
        /// <param name="inValue">An unsigned 16-Bit integer.</param>
        /// <returns>A swapped unsigned 16-Bit integer.</returns>
        internal static ushort SwapUInt16(ushort inValue)
        {
            // E.g. 0x1234 becomes 0x3412.
            return (ushort)(((inValue & 0xff00) >> 8) | ((inValue & 0x00ff) << 8));
        }

        /// <summary>
        /// Read a holding-registers.
        /// </summary>
        /// <param name="id">Your identification number.</param>
        /// <param name="unit">Modbus unit.</param>
        /// <param name="startAddress">Address of the first holding-register.</param>
        /// <param name="numInputs">How many registers?</param>
        public void ReadHoldingRegister(ushort id, byte unit, ushort startAddress, ushort numInputs)
        {
            // Function 3, Request Read Holding Registers
            if (numInputs > 125)
            {
                CallException(id, unit, fctReadHoldingRegister, excIllegalDataVal);
                return;
            }

            var bytes = CreateReadHeader(id, unit, startAddress, numInputs, fctReadHoldingRegister);
            // The reply is not returned here. It arrives through OnResponseData with this id.
            WriteAsyncData(bytes, id);
        }

        /// <summary>
        /// Read a input-registers.
        /// </summary>
        /// <param name="id">Your identification number.</param>
        /// <param name="unit">Modbus unit.</param>
        /// <param name="startAddress">Address of the first input-register.</param>
        /// <param name="numInputs">How many registers?</param>
        /// <param name="registerValue">Current register value</param>
        public void ReadInputRegister(ushort id, byte unit, ushort startAddress, ushort numInputs, ref int registerValue)
        {
            // Function 4, Request Read Input Registers
            if (numInputs > 125)
            {
                CallException(id, unit, fctReadInputRegister, excIllegalDataVal);
                return;
            }
            var bytes = CreateReadHeader(id, unit, startAddress, numInputs, fctReadInputRegister);

            // Blocks for up to timeout ms on each of the send and the receive. With one register
            // the two data bytes are big-endian, e.g. 0x01 0x2C gives 300.
            var response = WriteSyncData(bytes, id);
            if (response != null)
                registerValue = BytesToUInt16(response);
        }

        /// <summary>
        /// Write single Holding-registers.
        /// </summary>
        /// <param name="id">Your identification number.</param>
        /// <param name="unit">Modbus unit.</param>
        /// <param name="startAddress">Address of the first holding-register.</param>
        /// <param name="inputData">The data.</param>
        public void WriteSingleRegister(ushort id, byte unit, ushort startAddress, int inputData)
        {
            // Function 6, Preset Single Register
            var writeData = IntTo16Bit(inputData);

            //Two bytes needed for 16-bit register
            if (writeData.GetUpperBound(0) != 1)
            {
                CallException(id, unit, fctReadCoil, excIllegalDataVal);
                return;
            }
            // A numBytes of 1 gives a 12-byte frame (11 + 1) and an MBAP length of 6 (5 + 1). That
            // covers unit, function, address and the two value bytes.
            var write_bytes = CreateWriteHeader(id, unit, startAddress, 1, 1, fctWriteSingleRegister);

            //Store write_data
            write_bytes[10] = writeData[0];
            write_bytes[11] = writeData[1];

            WriteAsyncData(write_bytes, id);
        }

        /// <summary>
        /// Write holding-registers.
        /// </summary>
        /// <param name="id">Your identification number.</param>
        /// <param name="unit">Modbus unit.</param>
        /// <param name="startReadAddress">First register address to read.</param>
        /// <param name="numInputs">How many registers to read?</param>
        /// <param name="startWriteAddress">First register address to write.</param>
        /// <param name="values">Write multiple bytes of one or more registers.</param>
        public void ReadWriteMultipleRegister(ushort id, byte unit, ushort startReadAddress, ushort numInputs, ushort startWriteAddress, byte[] values)
        {
            // Function 23, Read Write Multiple Registers
            ushort numBytes = Convert.ToUInt16(values.Length);
            if (numBytes > 250)
            {
                CallException(id, unit, fctReadWriteMultipleRegister, excIllegalDataVal);
                return;
            }

            //Make sure of full 16-bit registers are given
            if (numBytes % 2 > 0)
                numBytes++;

            var write_bytes = CreateReadWriteHeader(id, unit, startReadAddress, numInputs, startWriteAddress, Convert.ToUInt16(numBytes / 2));

            //Copy data
            Array.Copy(values, 0, write_bytes, 17, values.Length);

            WriteAsyncData(write_bytes, id);
        }

        /// <summary>
        /// Create modbus header.
        /// </summary>
        /// <param name="id">Your identification number.</param>
        /// <param name="unit">Modbus unit.</param>
        /// <param name="startAddress">The first input address.</param>
        /// <param name="length">How many inputs?</param>
        /// <param name="function">Modbus function.</param>
        /// <returns>Header as Byte-Array.</returns>
        private byte[] CreateReadHeader(ushort id, byte unit, ushort startAddress, ushort length, byte function)
        {
            // Read request layout: transaction id (0-1), protocol id 0 (2-3), length (4-5), unit
            // (6), then function, start address and count. The 6 in byte 5 is the length: unit,
            // function, two address bytes and two count bytes.
            var bytes = new byte[12];

            //Transaction identifier
            byte[] id_bytes = BitConverter.GetBytes((short)id);
            bytes[0] = id_bytes[1];
            bytes[1] = id_bytes[0];

            //Protocol Modbus/TCP
            bytes[5] = 6;

            bytes[6] = unit; //Unit
            bytes[7] = function; //Modbus function
            // HostToNetworkOrder gives big-endian bytes on any host. Casting to short keeps the
            // bit pattern, e.g. 40000 becomes -25536 and is still sent as 0x9C 0x40.
            byte[] address_bytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)startAddress));
            bytes[8] = address_bytes[0]; //Start address
            bytes[9] = address_bytes[1];
            byte[] length_bytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)length));
            bytes[10] = length_bytes[0]; //Length
            bytes[11] = length_bytes[1];

            return bytes;
        }

        /// <summary>
        /// Create ModBus write header.
        /// </summary>
        /// <param name="id">Your identification number.</param>
        /// <param name="unit">Modbus unit.</param>
        /// <param name="startAddress">First output address.</param>
        /// <param name="numData">Number of outputs.</param>
        /// <param name="numBytes">Number of bytes.</param>
        /// <param name="function">Function code.</param>
        /// <returns>Header as Byte-Array.</returns>
        private byte[] CreateWriteHeader(ushort id, byte unit, ushort startAddress, ushort numData, ushort numBytes, byte function)
        {
            var bytes = new byte[numBytes + 11];

            //Transaction identifier
            byte[] id_bytes = BitConverter.GetBytes((short)id);
            bytes[0] = id_bytes[1];
            bytes[1] = id_bytes[0];

            //Length
            byte[] length_bytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)(5 + numBytes)));
            bytes[4] = length_bytes[0];
            bytes[5] = length_bytes[1];

            bytes[6] = unit; //Unit
            bytes[7] = function; //Modbus function
            byte[] address_bytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)startAddress));
            bytes[8] = address_bytes[0]; //Start address
            bytes[9] = address_bytes[1];
            // Functions 15 and above also carry a count and a byte count. For 5 and 6 the frame
            // ends with the address and value.
            if (function >= fctWriteMultipleCoils)
            {
                //Function 15 or 16
                byte[] data_bytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)numData));
                bytes[10] = data_bytes[0]; //No inputs|Registers
                bytes[11] = data_bytes[1];
                bytes[12] = (byte)(numBytes - 2);
            }

            return bytes;
        }

        /// <summary>
        /// Create ModBus read/write header.
        /// </summary>
        /// <param name="id">Your identification number.</param>
        /// <param name="unit">Modbus unit.</param>
        /// <param name="startReadAddress">Read start address.</param>
        /// <param name="numRead">How many registers to read?</param>
        /// <param name="startWriteAddress">Write start address.</param>
        /// <param name="numWrite">How many registers to write?</param>
        /// <returns>Header as Byte-Array.</returns>
        private byte[] CreateReadWriteHeader(ushort id, byte unit, ushort startReadAddress, ushort numRead, ushort startWriteAddress, ushort numWrite)
        {
            // Frame size is 17 header bytes plus two per written register. E.g. 3 registers give
            // 23 bytes and a length field of 17 (11 + 6).
            var bytes = new Byte[numWrite * 2 + 17];

            //Transaction identifier
            var id_bytes = BitConverter.GetBytes((short)id);
            bytes[0] = id_bytes[1];
            bytes[1] = id_bytes[0];

            //Length
            byte[] length_bytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)(11 + numWrite * 2)));
            bytes[4] = length_bytes[0];
            bytes[5] = length_bytes[1];

            bytes[6] = unit; //Unit
            bytes[7] = fctReadWriteMultipleRegister; //Modbus function
            byte[] read_address_bytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)startReadAddress));
            bytes[8] = read_address_bytes[0]; //Start read address
            bytes[9] = read_address_bytes[1];
            byte[] read_length_bytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)numRead));
            bytes[10] = read_length_bytes[0]; //Registers to read
            bytes[11] = read_length_bytes[1];
            byte[] write_address_bytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)startWriteAddress));
            bytes[12] = write_address_bytes[0]; //Start write address
            bytes[13] = write_address_bytes[1];
            byte[] write_length_bytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)numWrite));
            bytes[14] = write_length_bytes[0]; //Registers to write
            bytes[15] = write_length_bytes[1];
            bytes[16] = (byte)(numWrite * 2); //Byte count

            return bytes;
        }

        /// <summary>
        /// Write data to client with registered async callback.
        /// </summary>
        /// <param name="write_data">Modbus package data. (see Modbus/TCP Documentation)</param>
        private void WriteAsyncData(byte[] write_data, ushort id)
        {
            // Async call is required for continues refresh
            if (tcpAsyCl != null && tcpAsyCl.Connected)
            {
                try
                {
                    tcpAsyCl.BeginSend(write_data, 0, write_data.Length, SocketFlags.None, OnSend, null);
                }
                catch (SystemException)
                {
                    CallException(id, write_data[6], write_data[7], excExceptionConnectionLost);
                }
            }
            else
                CallException(id, write_data[6], write_data[7], excExceptionConnectionLost);
        }

        /// <summary>
        /// Write data to client without async callback.
        /// </summary>
        /// <param name="write_data">Modbus package data. (see Modbus/TCP Documentation)</param>
        /// <returns>Response for mapping request.</returns>
        private byte[] WriteSyncData(byte[] write_data, ushort id)
        {
            // The first Receive is taken as the whole reply, so the reply must arrive in one
            // segment of at most 2048 bytes.
            if (tcpSynCl != null && tcpSynCl.Connected)
            {
                try
                {
                    tcpSynCl.Send(write_data, 0, write_data.Length, SocketFlags.None);

                    int recv = tcpSynCl.Receive(tcpSynClBuffer, 0, tcpSynClBuffer.Length, SocketFlags.None);

                    byte unit = tcpSynClBuffer[6];
                    byte function = tcpSynClBuffer[7];

                    // Listen if connection is closed (-> receive zero bytes).
                    if (recv == 0)
                    {
                        CallException(id, unit, write_data[7], excExceptionConnectionLost);
                        return null;
                    }

                    // The exception code of an exception reply is at byte 8.
                    if (function > excExceptionOffset)
                    {
                        function -= excExceptionOffset;
                        CallException(id, unit, function, tcpSynClBuffer[8]);
                        return null;
                    }

                    byte[] readBuffer;

                    // Compose package.
                    if (function >= fctWriteSingleCoil && function != fctReadWriteMultipleRegister)
                    {
                        readBuffer = new byte[2];
                        Array.Copy(tcpSynClBuffer, 10, readBuffer, 0, 2);
                    }
                    else
                    {
                        readBuffer = new byte[tcpSynClBuffer[8]];
                        Array.Copy(tcpSynClBuffer, 9, readBuffer, 0, tcpSynClBuffer[8]);
                    }

                    return readBuffer;
                }
                catch (SystemException)
                {
                    CallException(id, write_data[6], write_data[7], excExceptionConnectionLost);
                }
            }
            else
                CallException(id, write_data[6], write_data[7], excExceptionConnectionLost);


            return null;
        }

        /// <summary>
        /// Every completed async send posts one receive, so each request gets one reply read.
        /// </summary>
        private void OnSend(IAsyncResult result)
        {
            try
            {
                tcpAsyCl.EndSend(result);
                if (!result.IsCompleted)
                {  //Connection lost or timeout
                    CallException(0xffff, excExceptionTimeout, 0xff, excSendFailed);
                    return;
                }

                var buffer = new byte[2048];
                tcpAsyCl.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, OnReceive, buffer);
            }
            catch (Exception)
            {
                CallException(0xff, 0xff, 0xff, excExceptionConnectionLost);
            }
        }

        /// <summary>
        /// Runs as a socket callback on a pool thread, so OnResponseData and OnException handlers
        /// run off the caller's thread. Returns silently if Dispose ran before the reply arrived.
        /// </summary>
        private void OnReceive(IAsyncResult result)
        {
            if (tcpAsyCl == null) return;
            var tcpAsyClBuffer = (byte[])result.AsyncState;
            try
            {
                if (tcpAsyCl.EndReceive(result) == 0)
                {
                    //Connection lost
                    CallException(0xff, 0xff, 0xff, excExceptionConnectionLost);
                    return;
                }
            }
            catch (Exception)
            {
                CallException(0xff, 0xff, 0xff, excExceptionConnectionLost);
                return;
            }

            // The transaction id is read back so handlers can match this reply to the id given
            // with the request.
            ushort t_id = SwapUInt16(BitConverter.ToUInt16(tcpAsyClBuffer, 0));
            byte unit = tcpAsyClBuffer[6];
            byte function = tcpAsyClBuffer[7];
            byte[] data;

            // Compose package
            if (function >= fctWriteSingleCoil && function != fctReadWriteMultipleRegister)
            {
                data = new byte[2];
                Array.Copy(tcpAsyClBuffer, 10, data, 0, 2);
            }
            else
            {
                data = new byte[tcpAsyClBuffer[8]];
                Array.Copy(tcpAsyClBuffer, 9, data, 0, tcpAsyClBuffer[8]);
            }

            //Exception
            if (function > excExceptionOffset)
            {
                function -= excExceptionOffset;
                this.CallException(t_id, unit, function, tcpAsyClBuffer[8]);
                return;
            }

            if (OnResponseData != null)
                OnResponseData(t_id, unit, function, data);
        }

        private static byte[] IntTo16Bit(int input)
        {
            // Round-tripping through text acts as a range check: 65535 passes, while 65536 or -1
            // throws instead of raising OnException.
            if (!ushort.TryParse(input.ToString(), out ushort value))
            {
                throw new Exception("Input was "+input);
            }
            // The result is always big-endian, high byte first, e.g. 300 gives 0x01 0x2C.
            if (BitConverter.IsLittleEndian)
                // reverse the little-endian bytes into big-endian order
                return BitConverter.GetBytes(value).Reverse().ToArray();
            
            // already big-endian (no change necessary)
            return BitConverter.GetBytes(value);
        }

        /// <summary>
        /// Expects a big-endian value. With a longer array, only the last two bytes count, because
        /// reversal puts them first.
        /// </summary>
        private static int BytesToUInt16(byte[] bytes)
        {
            if (BitConverter.IsLittleEndian)
                return BitConverter.ToUInt16(bytes.Reverse().ToArray());
            
            return BitConverter.ToUInt16(bytes);
        }
    }
}
