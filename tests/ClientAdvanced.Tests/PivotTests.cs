using System;
using LanvoTo.Client.Advanced.Pivot;
using Xunit;

namespace ClientAdvanced.Tests
{
    /// <summary>
    /// The project account pivot's time balances as its cells show them.
    /// </summary>
    public class PivotTests
    {
        [Fact]
        public void NegativeTimeBalance_ShowsItsSignAlsoUnderAnHour()
        {
            Assert.Equal("-0:30", new TimeSpanAccountFact(TimeSpan.FromMinutes(-30)).ToString());
            Assert.Equal("-1:30", new TimeSpanAccountFact(TimeSpan.FromMinutes(-90)).ToString());
        }
    }
}
