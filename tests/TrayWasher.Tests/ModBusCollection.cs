using Xunit;

namespace TrayWasher.Tests
{
    /// <summary>
    /// ModBusMasterService keeps its connection state in static fields, so its tests run one at a
    /// time.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class ModBusCollection
    {
        public const string Name = "ModBus";
    }
}
