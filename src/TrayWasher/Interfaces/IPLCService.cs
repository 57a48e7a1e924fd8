namespace TrayWasher.Interfaces
{
    /// <summary>
    /// The tray washer's controller, which moves the lane and the push arm.
    /// </summary>
    public interface IPLCService
    {
        void Connect(string modBusIPAddress, int port);

        /// <summary>
        /// Sends one of the LaneStatus values to the controller.
        /// </summary>
        void UpdateControllerTrayStatus(int status);
    }
}
