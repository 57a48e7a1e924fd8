/*
 * Checks that PLCService writes lane status through ModBusMasterService to a ModBusPeer on
 * loopback. UpdateControllerTrayStatus sends a write-single-register request, and writes after the
 * peer goes away end in a connection-lost exception. Each test gets a fresh peer and master, and
 * the ModBus collection runs them one at a time.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TrayWasher.Models;
using TrayWasher.Services;
using Xunit;

namespace TrayWasher.Tests
{
    [Collection(ModBusCollection.Name)]
    public class PLCServiceTests : IDisposable
    {
        private readonly ModBusPeer _peer = new ModBusPeer();
        private readonly ModBusMasterService _modBus = new ModBusMasterService();
        private readonly PLCService _plc;

        public PLCServiceTests()
        {
            _plc = new PLCService(_modBus, new LogService());
            _plc.Connect("127.0.0.1", _peer.Port);
        }

        [Fact]
        public void ALaneStatusIsWrittenToRegister0OfUnit1()
        {
            _plc.UpdateControllerTrayStatus((int)LaneStatus.ActivateArm);

            // frame[6..] drops the six bytes of transaction id, protocol id and length, leaving
            // unit, function, register and value.
            Assert.True(_peer.Requests.TryTake(out var frame, 5000));
            // Unit 1, function 6 (write single register), register 0, value 2.
            Assert.Equal(new byte[] { 1, 6, 0, 0, 0, 2 }, frame[6..]);
        }

        [Fact]
        public async Task AWriteAfterThePLCWentAwayReportsTheConnectionLost()
        {
            var lost = new TaskCompletionSource<byte>();
            _modBus.OnException += (id, unit, function, exception) => lost.TrySetResult(exception);

            _peer.Dispose();
            // The loss may only show on a later write, so up to 50 writes, 50 ms apart, are tried
            // until OnException fires.
            for (var i = 0; i < 50 && !lost.Task.IsCompleted; i++)
            {
                _plc.UpdateControllerTrayStatus((int)LaneStatus.StartDoNothing);
                Thread.Sleep(50);
            }

            Assert.Equal(ModBusMasterService.excExceptionConnectionLost, await lost.Task.WaitAsync(TimeSpan.FromSeconds(5)));
        }

        public void Dispose()
        {
            _modBus.Dispose();
            _peer.Dispose();
        }
    }
}
