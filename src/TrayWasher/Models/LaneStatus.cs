namespace TrayWasher.Models
{
    /// <summary>
    /// What the controller is told to do with the lane and the push arm; the value is written to
    /// its register.
    /// </summary>
    public enum LaneStatus
    {
        StartDoNothing = 0,
        StopbeginPoll = 1,
        ActivateArm = 2,
        DeactivateArm = 3,
        Invalid = 4
    }
}
