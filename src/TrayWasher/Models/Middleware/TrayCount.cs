namespace TrayWasher.Models.Middleware
{
    /// <summary>
    /// How many trays got one status in the current shift.
    /// </summary>
    public class TrayCount
    {
        public string TrayStatusName { get; set; }

        public int Count { get; set; }
    }
}
