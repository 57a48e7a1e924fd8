namespace TrayWasher.Stubs
{
    /// <summary>
    /// The name of an event that the program posted; its values are only printed.
    /// </summary>
    public record PostedEvent(string EventName);
}
