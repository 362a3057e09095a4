using Xunit;

namespace TelreVan.NT8.Tests
{
    // The footprint model (bars, sessions, zones, marker) takes an IIndicator and reads its
    // constants from FootprintBaseMVC; neither loads under Mono, so only the notification rule runs here.
    public class FootprintTests
    {
        [Fact]
        public void NotificationStaysQuietWhileInactiveOrUnderItsThreshold()
        {
            // No indicator: a notification that fired would have to call it.
            var n = new Notification(null) { IsActive = false, Threshold = 100 };
            Assert.False(n.Check(1000));

            n.IsActive = true;
            n.IsAbsolute = false;
            Assert.False(n.Check(-150)); // signed: a large negative delta stays under +100
            Assert.False(n.Check(99.9, 4500.25));
            Assert.Equal(0, n.Value);
        }
    }
}
