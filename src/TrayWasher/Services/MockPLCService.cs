/*
 * Implements IPLCService without talking to any device. Connect returns at once, and
 * UpdateControllerTrayStatus only logs the status value through the injected log service.
 */
using TrayWasher.Interfaces;

namespace TrayWasher.Services
{
    public class MockPLCService : IPLCService
    {
        #region Fields
        private readonly ILogService _logger;
        #endregion

        #region Constructors
        public MockPLCService(ILogService logger)
        {
            _logger = logger;
        }
        #endregion

        #region Methods

        public void Connect(string modBusIPAddress, int port)
        {
            return;
        }

        public void UpdateControllerTrayStatus(int status)
        {

            _logger.LogMessage($"Mocking Sent PLC: {status}");
        }
        #endregion


    }
}
