/*
 * Exercises ModBusMasterService over TCP against a ModBusPeer on loopback. Each test sets Reply to
 * build a response frame from the request, then checks the value, the OnResponseData callback or
 * the OnException callback. ReadInputRegister fills its ref argument within the call, while
 * ReadHoldingRegister answers later through OnResponseData, so those tests await a
 * TaskCompletionSource bounded by Timeout. Each instance connects in its constructor and disposes
 * master then peer, and the ModBus collection runs these tests one at a time.
 */
using System;
using System.Threading.Tasks;
using TrayWasher.Services;
using Xunit;

namespace TrayWasher.Tests
{
    [Collection(ModBusCollection.Name)]
    public class ModBusMasterServiceTests : IDisposable
    {
        /// <summary>
        /// Bounds every wait on a callback so a missing reply fails the test instead of hanging it.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

        private readonly ModBusPeer _peer = new ModBusPeer();
        private readonly ModBusMasterService _modBus = new ModBusMasterService();
        /// <summary>
        /// TrySetResult keeps only the first exception raised and ignores later ones, so each test
        /// checks the first failure.
        /// </summary>
        private readonly TaskCompletionSource<(ushort Id, byte Function, byte Exception)> _exception = new();

        public ModBusMasterServiceTests()
        {
            _modBus.OnException += (id, unit, function, exception) => _exception.TrySetResult((id, function, exception));
            // Connecting in the constructor gives every test a live connection to its own peer.
            _modBus.Connect("127.0.0.1", _peer.Port, false);
        }

        [Fact]
        public void ReadInputRegisterReturnsTheValueOfTheReply()
        {
            // Answer builds function 4 with byte count 2 and data 0x01 0x2C, which read big-endian
            // is 1*256+44 = 300.
            _peer.Reply = request => ModBusPeer.Answer(request, 4, 2, 0x01, 0x2C);
            var value = 0;

            _modBus.ReadInputRegister(1, 1, 0, 1, ref value);

            Assert.Equal(300, value);
        }

        [Fact]
        public async Task ReadHoldingRegisterAnswersThroughResponseDataWithTheRequestsId()
        {
            // Two registers come back as four bytes 0,7,0,9; OnResponseData hands over these raw
            // bytes, not decoded register values.
            _peer.Reply = request => ModBusPeer.Answer(request, 3, 4, 0, 7, 0, 9);
            var response = new TaskCompletionSource<(ushort Id, byte[] Data)>();
            _modBus.OnResponseData += (id, unit, function, data) => response.TrySetResult((id, data));

            _modBus.ReadHoldingRegister(42, 1, 0, 2);

            var (id, data) = await response.Task.WaitAsync(Timeout);
            // The id 42 passed to the read comes back unchanged in the callback, which ties a
            // reply to its request.
            Assert.Equal(42, id);
            Assert.Equal(new byte[] { 0, 7, 0, 9 }, data);
        }

        [Fact]
        public async Task AnExceptionReplyRaisesOnExceptionWithTheDevicesCode()
        {
            // Adding 128 to function 3 marks an exception reply; the master must report function 3
            // with the high bit cleared, together with the device's code.
            _peer.Reply = request => ModBusPeer.Answer(request, 3 + 128, ModBusMasterService.excIllegalDataAdr);

            _modBus.ReadHoldingRegister(7, 1, 0, 1);

            Assert.Equal(((ushort)7, (byte)3, ModBusMasterService.excIllegalDataAdr), await _exception.Task.WaitAsync(Timeout));
        }

        [Fact]
        public async Task MoreThan125RegistersIsAnIllegalDataValue()
        {
            // 126 is over the 125-register limit, and Reply still returns null, so
            // excIllegalDataVal must come from the master without any reply from the peer.
            _modBus.ReadHoldingRegister(1, 1, 0, 126);

            Assert.Equal(ModBusMasterService.excIllegalDataVal, (await _exception.Task.WaitAsync(Timeout)).Exception);
        }

        [Fact]
        public async Task AnExceptionReplyToAnInputRegisterReadRaisesOnExceptionAndLeavesTheValue()
        {
            _peer.Reply = request => ModBusPeer.Answer(request, 4 + 128, ModBusMasterService.excIllegalDataAdr);
            var value = 5;

            _modBus.ReadInputRegister(3, 1, 0, 1, ref value);

            // The failed read leaves the ref value at its prior 5 rather than zeroing it.
            Assert.Equal(5, value);
            Assert.Equal(((ushort)3, (byte)4, ModBusMasterService.excIllegalDataAdr), await _exception.Task.WaitAsync(Timeout));
        }

        [Fact]
        public async Task AnInputRegisterReadAfterThePLCClosedTheConnectionReportsTheConnectionLost()
        {
            _peer.Reply = request => ModBusPeer.Answer(request, 4, 2, 0x01, 0x2C);
            var value = 0;
            // A first successful read shows the connection was up before the peer closes.
            _modBus.ReadInputRegister(1, 1, 0, 1, ref value);

            _peer.Dispose();
            value = 0;
            // Resetting to 0 shows that this read wrote nothing.
            _modBus.ReadInputRegister(2, 1, 0, 1, ref value);

            Assert.Equal(0, value);
            Assert.Equal(ModBusMasterService.excExceptionConnectionLost, (await _exception.Task.WaitAsync(Timeout)).Exception);
        }

        [Fact]
        public async Task APendingReadWhenThePLCClosesTheConnectionReportsTheConnectionLostAndNoData()
        {
            var responses = 0;
            _modBus.OnResponseData += (id, unit, function, data) => responses++;

            _modBus.ReadHoldingRegister(1, 1, 0, 1);
            // Waiting until the peer has taken the request makes the read truly pending when the
            // connection drops.
            Assert.True(_peer.Requests.TryTake(out _, 5000));
            _peer.Dispose();

            Assert.Equal(ModBusMasterService.excExceptionConnectionLost, (await _exception.Task.WaitAsync(Timeout)).Exception);
            // The lost read must not also fire OnResponseData.
            Assert.Equal(0, responses);
        }

        [Fact]
        public void AfterDisconnectTheMasterIsNotConnectedAndAReadLeavesTheValue()
        {
            _modBus.Disconnect();
            var value = 5;

            _modBus.ReadInputRegister(1, 1, 0, 1, ref value);

            // connected is a public field read directly.
            Assert.False(_modBus.connected);
            Assert.Equal(5, value);
        }

        public void Dispose()
        {
            _modBus.Dispose();
            _peer.Dispose();
        }
    }
}
