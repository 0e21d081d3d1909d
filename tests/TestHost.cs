// Does a host's part for the tests: a root WorkItem with the stand-in services, a configuration
// store with the framework component and one test component, and Globals.Init.
using System;
using System.IO;
using Torderel.CC.Interfaces;
using Torderel.ConfigDB;
using Torderel.Framework.Data;
using Torderel.Framework.Security;
using Torderel.Framework.Security.Authorization;
using Torderel.Framework.WorkItemModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace De.Torderel.CPWS.Framework.Utils.Tests
{
    public sealed class TestHost : IDisposable
    {
        /// <summary>
        /// Config and the constructor's second component both use this id, so Config reads the
        /// component set up here.
        /// </summary>
        public const string ComponentId = "T0000001";

        /// <summary>
        /// Each instance gets its own temp folder, named with 32 hex digits and no hyphens, so
        /// hosts never share files; Dispose deletes it.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "cpwstest_" + Guid.NewGuid().ToString("N"));
        public readonly WorkItem WorkItem = new WorkItem();
        public readonly ConfigDBManager ConfigDB = new ConfigDBManager();
        public readonly SecurityManager Security = new SecurityManager();
        public readonly ConfigComponent Framework;
        public readonly ConfigComponent Component;

        public TestHost()
        {
            Directory.CreateDirectory(Root);
            // The framework component has to exist before the copy below, because AddComponent is
            // what creates its config folder.
            Framework = AddComponent(ConfigDBCompSpec.GetCpwsFrameworkSpec().ComponentId, "Data");
            // The XML file must sit beside the test binaries; File.Copy fails if the target
            // exists, which the fresh Root rules out.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DBMakeCPWSFW.xml"), Path.Combine(Framework.ConfigPath, "DBMakeCPWSFW.xml"));
            Component = AddComponent(ComponentId, "Data");
            // All services are registered before Globals.Init gets the WorkItem.
            WorkItem.Services.Add<ICCManager>(new CCManager());
            WorkItem.Services.Add<IConfigDBManager>(ConfigDB);
            WorkItem.Services.Add<ISecurityManager>(Security);
            WorkItem.Services.Add<IAuthorizationService>(new AuthorizationService());
            // The connection manager gets the same ConfigDB instance that is registered as
            // IConfigDBManager.
            WorkItem.Services.Add<IConnectionManager>(new ConnectionManager(ConfigDB));
            WorkItem.Services.Add<ISqlAdmin>(new SqlAdmin());
            WorkItem.Services.Add<IDimitra>(new Dimitra());
            Globals.Init(WorkItem);
        }

        /// <summary>A component with its folders under Root and the data category's active folder.</summary>
        public ConfigComponent AddComponent(string componentId, string dataCategory)
        {
            string home = Path.Combine(Root, componentId);
            ConfigComponent cmp = ConfigDB.AddComponent(componentId);
            cmp.ProductName = "Produkt " + componentId;
            cmp.ProductVersion = "1.0";
            cmp.ProgPath = Path.Combine(home, "prog");
            cmp.LogPath = Path.Combine(home, "log");
            cmp.ConfigPath = Path.Combine(home, "config");
            // Only the config folder is created here; prog and log are just recorded as paths.
            Directory.CreateDirectory(cmp.ConfigPath);
            cmp.SetDataCategory(dataCategory, Path.Combine(home, "data"));
            return cmp;
        }

        public ConfigDBNet Config
        {
            // Each get builds a new ConfigDBNet; its version "1.0" matches the ProductVersion set
            // in AddComponent.
            get { return new ConfigDBNet(new ConfigDBCompSpec(ComponentId, "Data", "1.0")); }
        }

        /// <summary>Writes a setup tool script with one Sql element a batch; gives its path.</summary>
        public static string WriteScript(string path, params string[] batches)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // For batches "A" and "B" this writes <Script><Sql>A</Sql><Sql>B</Sql></Script>; with
            // no batches it writes one empty Sql element.
            File.WriteAllText(path, "<Script><Sql>" + string.Join("</Sql><Sql>", batches) + "</Sql></Script>");
            return path;
        }

        public void Dispose()
        {
            // An IOException is swallowed and leaves the folder behind; other exceptions still
            // propagate.
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
