using TrayWasher.Services;

namespace TrayWasher.Interfaces
{
    /// <summary>
    /// ModBus TCP master that talks to the controller.
    /// </summary>
    public interface IModBusMasterService
    {
        event ModBusMasterService.ExceptionData OnException;

        void Connect(string ip, int port, bool no_sync_connection);

        void WriteSingleRegister(ushort id, byte unit, ushort startAddress, int inputData);
    }
}
