using System;
using Torderel.ConfigDB;
using Torderel.Framework.WorkItemModel;
using Xunit;

namespace De.Torderel.CPWS.Framework.Utils.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void GlobalsInitFetchesTheHostsServices()
        {
            using (TestHost host = new TestHost())
            {
                Assert.Same(host.ConfigDB, Globals.ConfigDBManager);
                Assert.Same(host.Security, Globals.SecurityManager);
            }
        }
    }
}
