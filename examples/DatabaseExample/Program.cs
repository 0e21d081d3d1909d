// A host program: builds the root WorkItem with the framework's services, registers the framework
// and one component (data folder from the command line) in the configuration store, calls
// Globals.Init, opens the component's database - created the first time - and lists its tables.
using System;
using System.Data;
using System.IO;
using De.Torderel.CPWS.Framework.Utils;
using Torderel.CC.Interfaces;
using Torderel.ConfigDB;
using Torderel.Framework.Data;
using Torderel.Framework.Security;
using Torderel.Framework.Security.Authorization;
using Torderel.Framework.WorkItemModel;

namespace DatabaseExample
{
    public static class Program
    {
        /// <summary>
        /// Returns 2 when the argument count is wrong and 0 after the tables are listed.
        /// Registration comes first, so the configuration store already holds both components when
        /// it is handed to the services and Globals.Init.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Aufruf: DatabaseExample.exe <Datenordner>");
                return 2;
            }
            // A relative argument is resolved against the current directory, so every path built
            // from it below is absolute.
            string dataFolder = Path.GetFullPath(args[0]);
            // The base directory of the running program, which Register also stores as every
            // component's ProgPath.
            string programFolder = AppDomain.CurrentDomain.BaseDirectory;

            ConfigDBManager configDB = new ConfigDBManager();
            // The framework component: its config folder is the program folder, where the make
            // script DBMakeCPWSFW.xml ships.
            Register(configDB, ConfigDBCompSpec.GetCpwsFrameworkSpec().ComponentId, programFolder, dataFolder);
            // The example component: its config folder is <data>/config, and its "Data" category
            // points at the data folder. The spec below names this id and this category.
            Register(configDB, "X0000001", Path.Combine(dataFolder, "config"), dataFolder);

            WorkItem rootWorkItem = new WorkItem();
            // Each service is keyed by the interface given as the type argument. The connection
            // manager gets the same store that holds the registrations above.
            rootWorkItem.Services.Add<ICCManager>(new CCManager());
            rootWorkItem.Services.Add<IConfigDBManager>(configDB);
            rootWorkItem.Services.Add<ISecurityManager>(new SecurityManager());
            rootWorkItem.Services.Add<IAuthorizationService>(new AuthorizationService());
            rootWorkItem.Services.Add<IConnectionManager>(new ConnectionManager(configDB));
            rootWorkItem.Services.Add<ISqlAdmin>(new SqlAdmin());
            rootWorkItem.Services.Add<IDimitra>(new Dimitra());
            // Must come after the Add calls, because Init reads the services from the work item.
            Globals.Init(rootWorkItem);

            // The spec names component X0000001 and the "Data" category registered above. The
            // using block disposes the database object once the listing is done.
            using (DBFunctions db = new DBFunctions(new ConfigDBCompSpec("X0000001", "Data", "1.0"), "Beispiel.mdb", "Beispiel", true))
            {
                Console.WriteLine("Datenbank " + db.Connection.DatabasePathName);
                // INFORMATION_SCHEMA.TABLES has one row per table or view, sorted here by schema
                // and then by name.
                foreach (DataRow row in db.GetDataTable("SELECT TABLE_SCHEMA, TABLE_NAME FROM INFORMATION_SCHEMA.TABLES ORDER BY TABLE_SCHEMA, TABLE_NAME").Rows)
                {
                    // A row with schema S and table T prints as "  [S].[T]".
                    Console.WriteLine("  [" + row[0] + "].[" + row[1] + "]");
                }
            }
            return 0;
        }

        /// <summary>
        /// Fills one component's entry. The product name is the id itself, the version is fixed at
        /// 1.0, the program path is the program folder, the log path is &lt;data&gt;/log, and the
        /// "Data" category points at the data folder.
        /// </summary>
        private static void Register(ConfigDBManager configDB, string componentId, string configFolder, string dataFolder)
        {
            ConfigComponent component = configDB.AddComponent(componentId);
            component.ProductName = componentId;
            component.ProductVersion = "1.0";
            component.ProgPath = AppDomain.CurrentDomain.BaseDirectory;
            component.LogPath = Path.Combine(dataFolder, "log");
            component.ConfigPath = configFolder;
            // Only the config folder is created here, and CreateDirectory leaves an existing one
            // as it is. The log folder is not created.
            Directory.CreateDirectory(configFolder);
            component.SetDataCategory("Data", dataFolder);
        }
    }
}
