using System;
using System.Linq;
using System.Threading;
using LanvoTo.Entities;
using PRITANEX.Shared.Orm;
using Xunit;

namespace Contracts.Server.Tests
{
    public class RecalculationTests : IClassFixture<ContractServer>
    {
        readonly LanvoToDataContext c;
        public RecalculationTests(ContractServer fixture) { c = new LanvoToDataContext(new MsSqlDatabase(), fixture.Server.Database.ConnectionString()); }

        // Job 5: at its first start the eager calculation service (038) seeds the standard named periods; the ones named
        // for a year are stored deleted.
        [Fact]
        public void FirstStartSeedsTheStandardNamedPeriods()
        {
            NamedDateSet[] sets = new NamedDateSet[0];
            for (int i = 0; i < 300 && sets.Count(s => s.Name.EndsWith("2049")) <= 5; i++, Thread.Sleep(100))
                sets = c.NamedDateSet.Load().ToArray();
            Assert.True(sets.Count(s => s.Name.EndsWith("2049")) > 5);
            Assert.All(sets.Where(s => s.Name.EndsWith("2049")), s => Assert.True(s.IsDeleted));
        }
    }
}
