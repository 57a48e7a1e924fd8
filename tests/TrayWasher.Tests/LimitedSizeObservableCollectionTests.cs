/*
 * Checks that LimitedSizeObservableCollection capped at 3 drops the oldest items as new ones
 * arrive: adding 1 to 5 leaves 3, 4, 5 in order.
 */
using TrayWasher.Models;
using Xunit;

namespace TrayWasher.Tests
{
    public class LimitedSizeObservableCollectionTests
    {
        [Fact]
        public void KeepsTheNewestItems()
        {
            var messages = new LimitedSizeObservableCollection<int>(3);

            for (var i = 1; i <= 5; i++)
            {
                messages.Add(i);
            }

            Assert.Equal(new[] { 3, 4, 5 }, messages);
        }
    }
}
