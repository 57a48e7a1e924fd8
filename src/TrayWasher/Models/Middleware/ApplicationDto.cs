namespace TrayWasher.Models.Middleware
{
    /// <summary>
    /// One application a user may use.
    /// </summary>
    public class ApplicationDto
    {
        public string Name { get; set; }
    }
}
