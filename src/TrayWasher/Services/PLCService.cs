/*
 * Passes controller commands to the ModBus master. Connect opens the master's connection, and each
 * status update becomes one write of a single register, followed by a log line.
 */
using TrayWasher.Interfaces;

namespace TrayWasher.Services
{
    /// <summary>
    /// Implements IPLCService over ModBus TCP: each status is written to holding register 0 of
    /// unit 1 on the controller.
    /// </summary>
    public class PLCService : IPLCService
    {
        #region Fields
        /// <summary>
        /// These are fixed for every write: transaction 1, unit 1 and register 0.
        /// </summary>
        private const ushort TransactionId = 1;
        private const byte ControllerUnit = 1;
        private const ushort TrayStatusRegister = 0;

        private readonly IModBusMasterService _modBusMasterService;
        private readonly ILogService _logger;
        #endregion

        #region Constructors
        public PLCService(IModBusMasterService modBusMasterService, ILogService logger)
        {
            _modBusMasterService = modBusMasterService;
            _logger = logger;
        }
        #endregion

        #region Methods

        public void Connect(string modBusIPAddress, int port)
        {
            _modBusMasterService.Connect(modBusIPAddress, port, false);
        }

        public void UpdateControllerTrayStatus(int status)
        {
            // The status is written unchanged, so LaneStatus.ActivateArm arrives as 2. The log
            // line comes after the write, so a write that throws leaves no log line.
            _modBusMasterService.WriteSingleRegister(TransactionId, ControllerUnit, TrayStatusRegister, status);
            _logger.LogMessage($"Sent PLC: {status}");
        }
        #endregion
    }
}
