namespace TrayWasher.Models.Middleware
{
    /// <summary>
    /// One named value of a LogEvent, given as text or as a number.
    /// </summary>
    public class EventValueDto
    {
        public string Name { get; set; }

        public string StringValue { get; set; }

        public int IntValue { get; set; }

        public EventValueDto()
        {
        }

        public EventValueDto(string name, string stringValue)
        {
            Name = name;
            StringValue = stringValue;
        }
    }
}
