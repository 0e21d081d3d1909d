// Jobs C1 to C3: the cached component specs, ConfigDBNet over the configuration store, Globals.
using System;
using System.IO;
using Torderel.CC.Interfaces;
using Torderel.ConfigDB;
using Torderel.Framework.Security;
using Torderel.Framework.WorkItemModel;
using Xunit;

namespace De.Torderel.CPWS.Framework.Utils.Tests
{
    public class ConfigTests
    {
        /// <summary>
        /// Passes only when the getter's spec has the expected component, data category and version
        /// and an empty sub-component, since the expected text ends in a bare slash (for example
        /// "CPWS0000/Data/1.0/"). A second call must also return the very same instance, which is
        /// what shows the getter caches its spec.
        /// </summary>
        static void AssertSpec(Func<ConfigDBCompSpec> get, string componentId, string dataCategory, string regVersion)
        {
            ConfigDBCompSpec spec = get();
            Assert.Equal(componentId + "/" + dataCategory + "/" + regVersion + "/", spec.ComponentId + "/" + spec.DataCategory + "/" + spec.RegVersion + "/" + spec.SubComponentId);
            Assert.Same(spec, get());
        }

        [Fact]
        public void FiveCachedSpecsAndTheCopyConstructor()
        {
            AssertSpec(ConfigDBCompSpec.GetCpwsFrameworkSpec, "CPWS0000", "Data", "1.0");
            AssertSpec(ConfigDBCompSpec.GetLodasSpec, "P0000004", "Data", "2.0");
            AssertSpec(ConfigDBCompSpec.GetLuGSpec, "P0000000", "Database", "1.0");
            AssertSpec(ConfigDBCompSpec.GetDalySpec, "B0000126", "Data", "1.0");
            AssertSpec(ConfigDBCompSpec.GetPWSSpec, "P0000028", "Data", "1.0");

            // After the copy is made, the original's sub-component changes from X1 to X2, yet the
            // copy must still read X1, so the copy constructor takes the values over instead of
            // sharing the original.
            ConfigDBCompSpec original = new ConfigDBCompSpec("T0000001", "Data", "1.0", "X1");
            ConfigDBCompSpec copy = new ConfigDBCompSpec(original);
            original.SubComponentId = "X2";
            Assert.Equal("T0000001/Data/1.0/X1", copy.ComponentId + "/" + copy.DataCategory + "/" + copy.RegVersion + "/" + copy.SubComponentId);
        }

        [Fact]
        public void ConfigDBNetGivesTheComponentsFoldersAndProduct()
        {
            using (TestHost host = new TestHost())
            {
                ConfigComponent cmp = host.Component;
                ConfigDBNet cfg = host.Config;
                // The plain component's program, log and configuration folders are the store
                // component's paths, in that order.
                Assert.Equal(new[] { cmp.ProgPath, cmp.LogPath, cmp.ConfigPath }, new[] { cfg.ProgDir, cfg.LogDir, cfg.KonfigDir });
                Assert.Equal("Produkt T0000001 1.0", cfg.ProgName + " " + cfg.Version);
                // Without a sub-component the active data folder is "data" below the component's
                // own folder under the host root.
                Assert.Equal(Path.Combine(host.Root, TestHost.ComponentId, "data"), cfg.CurrentActiveDataDir);

                // A sub-component: its own folder below each component folder, its own data
                // category "Data.X1" and its own key below the machine and user sections.
                cmp.SetDataCategory("Data.X1", "/daten/x1");
                cmp.Machine.AddKey("X1").SetEntry("Server", "m1");
                // The user key X1 is left without entries, so Server, read below, can only come
                // from the machine key.
                cmp.CurrentUser.AddKey("X1");
                // A new ConfigDBNet is built for the X1 spec; the earlier cfg stays bound to the
                // plain component.
                cfg = new ConfigDBNet(new ConfigDBCompSpec(TestHost.ComponentId, "Data", "1.0", "X1"));
                // The sub-component name is appended to each folder after a backslash, for example
                // ProgPath followed by \X1.
                Assert.Equal(new[] { cmp.ProgPath + "\\X1", cmp.LogPath + "\\X1", cmp.ConfigPath + "\\X1" }, new[] { cfg.ProgDir, cfg.LogDir, cfg.KonfigDir });
                Assert.Equal("/daten/x1", cfg.CurrentActiveDataDir);
                Assert.Equal("m1", cfg.GetProperty("Server"));

                // Without its data category the active data folder is empty.
                cmp.Machine.AddKey("X2");
                // X2 has a machine key but no "Data.X2" category was set, and the result is an
                // empty string, not an exception.
                Assert.Equal("", new ConfigDBNet(new ConfigDBCompSpec(TestHost.ComponentId, "Data", "1.0", "X2")).CurrentActiveDataDir);
            }
        }

        [Fact]
        public void PropertiesTryTheUserBeforeTheMachine()
        {
            using (TestHost host = new TestHost())
            {
                ConfigKey machine = host.Component.Machine, user = host.Component.CurrentUser;
                machine.SetEntry("Pfad", "maschine");
                machine.SetEntry("Nur", "maschine");
                user.SetEntry("Pfad", "benutzer");
                ConfigDBNet cfg = host.Config;

                // Pfad exists in both sections and the user's value wins; Nur exists only on the
                // machine and is found there.
                Assert.Equal("benutzer", cfg.GetProperty("Pfad"));
                Assert.Equal("maschine", cfg.GetProperty("Nur"));
                // GetAdminProperty skips the user section and reads the machine's Pfad.
                Assert.Equal("maschine", cfg.GetAdminProperty("Pfad"));

                // SetProperty writes where GetProperty reads: Pfad goes to the user entry and
                // leaves the machine's Pfad alone, while Nur goes to the machine because the user
                // has none.
                cfg.SetProperty("Pfad", "u2");
                cfg.SetProperty("Nur", "m2");
                Assert.Equal("u2/maschine/m2", user.GetEntry("Pfad").Value + "/" + machine.GetEntry("Pfad").Value + "/" + machine.GetEntry("Nur").Value);
                // SetAdminProperty changes only the machine entry, so GetProperty still returns
                // the user's u2.
                cfg.SetAdminProperty("Pfad", "m3");
                Assert.Equal("m3/u2", cfg.GetAdminProperty("Pfad") + "/" + cfg.GetProperty("Pfad"));
            }
        }

        [Fact]
        public void AMissingEntryThrowsConfigException()
        {
            using (TestHost host = new TestHost())
            {
                ConfigDBNet cfg = host.Config;
                Assert.Equal("Property 'Fehlt' is not provided", Assert.Throws<ConfigException>(() => cfg.GetProperty("Fehlt")).Message);
                // The setters do not create a missing entry; they throw just as the getters do.
                Assert.Throws<ConfigException>(() => cfg.SetProperty("Fehlt", "x"));
                Assert.Throws<ConfigException>(() => cfg.GetAdminProperty("Fehlt"));
                Assert.Throws<ConfigException>(() => cfg.SetAdminProperty("Fehlt", "x"));
            }
        }

        [Fact]
        public void GlobalsInitFetchesTheHostsServices()
        {
            using (TestHost host = new TestHost())
            {
                // Constructing TestHost has already filled Globals, so it holds the host's own
                // configuration and security managers.
                Assert.NotNull(Globals.CCManager);
                Assert.Same(host.ConfigDB, Globals.ConfigDBManager);
                Assert.Same(host.Security, Globals.SecurityManager);
                Assert.True(Globals.AuthorizationService != null && Globals.ConnectionManager != null && Globals.SQLAdmin != null && Globals.Dimitra != null);

                // ICCManager and ISecurityManager are required; InitWithoutCCManager does without
                // the first and keeps the one fetched before.
                ICCManager before = Globals.CCManager;
                WorkItem noCC = new WorkItem();
                noCC.Services.Add<ISecurityManager>(new SecurityManager());
                Assert.Throws<InvalidOperationException>(() => Globals.Init(noCC));
                Globals.InitWithoutCCManager(noCC);
                Assert.Same(before, Globals.CCManager);
                // The other services are overwritten with null because the work item lacks them;
                // only CCManager keeps its earlier value.
                Assert.True(Globals.ConfigDBManager == null && Globals.AuthorizationService == null && Globals.Dimitra == null);
            }
        }

        [Fact]
        public void GlobalsInitWithFlagsFetchesOnlyTheFlaggedServices()
        {
            using (TestHost host = new TestHost())
            {
                ICCManager cc = Globals.CCManager;
                WorkItem other = new WorkItem();
                ConfigDBManager configDB = new ConfigDBManager();
                SecurityManager security = new SecurityManager();
                other.Services.Add<ICCManager>(new CCManager());
                other.Services.Add<IConfigDBManager>(configDB);
                other.Services.Add<ISecurityManager>(security);

                // CCManager is not flagged, so the work item's new CCManager is ignored;
                // ConnectionManager is flagged but not offered, so it becomes null.
                Globals.Init(other, InitType.ConfigDbManager | InitType.SecurityManager | InitType.ConnectionManager);
                Assert.Same(configDB, Globals.ConfigDBManager);
                Assert.Same(security, Globals.SecurityManager);
                Assert.Null(Globals.ConnectionManager);
                Assert.Same(cc, Globals.CCManager);
                // Services that are not flagged keep the values the host put in.
                Assert.True(Globals.AuthorizationService != null && Globals.SQLAdmin != null && Globals.Dimitra != null);

                // A null work item is accepted, with a flag and without, and leaves CCManager as
                // it was.
                Globals.Init(null, InitType.CCManager);
                Globals.Init(null);
                Assert.Same(cc, Globals.CCManager);
            }
        }
    }
}
