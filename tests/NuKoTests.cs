// Job N1: NuKo as a program uses it after Globals.Init; the authorization stand-in refuses.
using System;
using System.Collections.Generic;
using System.Linq;
using Torderel.CC.Interfaces;
using Torderel.ConfigDB;
using Torderel.Framework.Security;
using Torderel.Framework.Security.Authorization;
using Torderel.Framework.WorkItemModel;
using Xunit;

namespace De.Torderel.CPWS.Framework.Utils.Tests
{
    public class NuKoTests
    {
        /// <summary>
        /// This id is used both to register the component with the host and to build its
        /// configuration.
        /// </summary>
        const string Lohn = "P0000004";
        static readonly List<AuthorizationEntryScope> Scopes = new List<AuthorizationEntryScope> { AuthorizationEntryScope.Consultant, AuthorizationEntryScope.ConsultantClient };

        /// <summary>
        /// The component is added to the host before the configuration object is created. Each call
        /// adds the component again and returns a new configuration at version 2.0.
        /// </summary>
        static ConfigDBNet LohnConfig(TestHost host)
        {
            host.AddComponent(Lohn, "Data");
            return new ConfigDBNet(new ConfigDBCompSpec(Lohn, "Data", "2.0"));
        }

        static string Registered(SecurityManager security)
        {
            // Each registration is written as id/version/scope, in registration order and
            // separated by spaces, so a duplicate or a missing entry changes the string.
            return string.Join(" ", security.Extensions.Select(e => e.ComponentId + "/" + e.Version + "/" + e.Scope));
        }

        /// <summary>
        /// One check on P0000004 registers three components: itself at 2.0 and two more at 1.0,
        /// each with both scopes of Scopes.
        /// </summary>
        const string LohnChain = "P0000004/2.0/Consultant, ConsultantClient P0000030/1.0/Consultant, ConsultantClient P0000028/1.0/Consultant, ConsultantClient";

        [Fact]
        public void BothConstructorsRegisterTheComponentAndItsBaseModulesOnce()
        {
            using (TestHost host = new TestHost())
            {
                NuKo nuko = new NuKo(LohnConfig(host), Scopes);
                // The registrations are asserted only after this check, which uses the security
                // manager the host provides.
                nuko.CheckOB(1000, 1, Lohn, "0111");
                Assert.Equal(LohnChain, Registered(host.Security));

                SecurityManager own = new SecurityManager();
                // This overload takes its own authorization service and security manager. The
                // chain then appears in own, in the same order and without duplicates.
                nuko = new NuKo(LohnConfig(host), Scopes, new AuthorizationService(), own, null, null, null);
                nuko.CheckRole(Lohn, "0111");
                Assert.Equal(LohnChain, Registered(own));
            }
        }

        [Fact]
        public void EveryCheckIsRefused()
        {
            using (TestHost host = new TestHost())
            {
                NuKo nuko = new NuKo(LohnConfig(host), Scopes);
                // Each overload is called with valid arguments, and each answers false.
                Assert.False(nuko.CheckProg(Lohn));
                Assert.False(nuko.CheckRole(Lohn, "0111"));
                Assert.False(nuko.CheckOB(1000, Lohn, "0111"));
                Assert.False(nuko.CheckOB(1000, 1, Lohn, "0111"));
                Assert.False(nuko.CheckOB(1000, 1, Lohn, "0111", ParentComponent.LohnBasis));
                Assert.False(nuko.CheckOB(1000, 1, 1, Lohn, "0112"));
                Assert.False(nuko.CheckOB(1000, 1, 1, Lohn, "0112", ParentComponent.LohnBasis));
            }
        }

        [Fact]
        public void NumbersOutsideTheirRangesAreRejected()
        {
            using (TestHost host = new TestHost())
            {
                NuKo nuko = new NuKo(LohnConfig(host), Scopes);
                // 999 is rejected as the consultant number, while 1000 passes in the other tests.
                // Each message names the field that is out of range: Berater, Mandant or PNr.
                Assert.Contains("Berater", Assert.Throws<ArgumentOutOfRangeException>(() => nuko.CheckOB(999, Lohn, "0111")).Message);
                // 100000 is rejected as the client number, while 1 passes.
                Assert.Contains("Mandant", Assert.Throws<ArgumentOutOfRangeException>(() => nuko.CheckOB(1000, 100000, Lohn, "0111")).Message);
                Assert.Contains("PNr", Assert.Throws<ArgumentOutOfRangeException>(() => nuko.CheckOB(1000, 1, 0, Lohn, "0112")).Message);
            }
        }

        [Fact]
        public void LohnComponentsRejectAWrongParent()
        {
            using (TestHost host = new TestHost())
            {
                NuKo nuko = new NuKo(LohnConfig(host), Scopes);
                // A Lohn component given PwsBasis as its parent throws, whether or not a personnel
                // number is passed.
                Assert.Throws<ArgumentException>(() => nuko.CheckOB(1000, 1, Lohn, "0111", ParentComponent.PwsBasis));
                Assert.Throws<ArgumentException>(() => nuko.CheckOB(1000, 1, 1, Lohn, "0112", ParentComponent.PwsBasis));

                // With the compact Lohn base installed, a compact Lohn component takes no parent at all.
                host.AddComponent(NuKo.LOHN_BASIS_COMPACT_ID, "Data");
                // The NuKo is built again after the compact base is added, and the check on
                // P0000041 without a parent argument throws ArgumentException.
                nuko = new NuKo(LohnConfig(host), Scopes);
                Assert.Throws<ArgumentException>(() => nuko.CheckOB(1000, 1, "P0000041", "5101"));
            }
        }

        [Fact]
        public void ExtendNuKoPrincipalRegistersAFurtherComponentOnce()
        {
            using (TestHost host = new TestHost())
            {
                NuKo nuko = new NuKo(LohnConfig(host), Scopes);
                host.AddComponent("P0000021", "Data");
                ConfigDBNet pws = new ConfigDBNet(new ConfigDBCompSpec("P0000021", "Data", "3.0"));
                List<AuthorizationEntryScope> consultant = new List<AuthorizationEntryScope> { AuthorizationEntryScope.Consultant };

                // Both calls succeed. The second call, with both scopes, does not replace or
                // duplicate the Consultant-only registration made by the first, as the expected
                // string shows.
                Assert.True(nuko.ExtendNuKoPrincipal(pws, consultant).OpSucceeded);
                Assert.True(nuko.ExtendNuKoPrincipal(pws, Scopes).OpSucceeded);
                Assert.Equal(LohnChain + " P0000021/3.0/Consultant", Registered(host.Security));
            }
        }

        [Fact]
        public void WithoutAuthorizationServiceNothingIsRegisteredOrAllowed()
        {
            using (TestHost host = new TestHost())
            {
                // The work item provides the component, configuration and security services but no
                // authorization service. Globals.Init then makes it the global setup for the NuKo
                // built below.
                WorkItem noLicence = new WorkItem();
                noLicence.Services.Add<ICCManager>(new CCManager());
                noLicence.Services.Add<IConfigDBManager>(host.ConfigDB);
                noLicence.Services.Add<ISecurityManager>(host.Security);
                Globals.Init(noLicence);

                NuKo nuko = new NuKo(LohnConfig(host), Scopes);
                Result result = nuko.ExtendNuKoPrincipal(host.Config, Scopes);
                // Without that service, extending fails and returns a message, every check answers
                // false, and the security manager receives no extension.
                Assert.False(result.OpSucceeded);
                Assert.NotEmpty(result.ErrMsg);
                Assert.False(nuko.CheckOB(1000, 1, 1, Lohn, "0112"));
                Assert.Empty(host.Security.Extensions);
            }
        }

        [Fact]
        public void ReloadNukoEntriesKeepsRegistrationsAndRefusals()
        {
            using (TestHost host = new TestHost())
            {
                NuKo nuko = new NuKo(LohnConfig(host), Scopes);
                Assert.False(nuko.CheckOB(1000, 1, Lohn, "0111"));
                // After the reload the answer is still a refusal, and the three registrations are
                // still there exactly once.
                nuko.ReloadNukoEntries();
                Assert.False(nuko.CheckOB(1000, 1, Lohn, "0111"));
                Assert.Equal(LohnChain, Registered(host.Security));
            }
        }
    }
}
