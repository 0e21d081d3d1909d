/*
 * Supplies fixed component specifications for reading settings of installed programs from the
 * configuration store. Each spec holds a component ID, a data category name, a registry version
 * and an optional sub-component ID. Five static getters each build their spec once from the
 * hard-coded constants and then return that same cached instance on every call. ConfigDBNet takes
 * a spec, copies it, and uses its values to pick the component, the data category folder and the
 * settings keys. The constant values must stay as they are, since installed programs already rely
 * on them.
 */
using System;

namespace De.Torderel.CPWS.Framework.Utils
{
    /// <summary>
    /// Persistent talking class for the ComponentSpecification thats needed to acess the Framework ConfigDB class.
    /// 
    /// Important note: There are several hard values for ComponentIDs or the DataCategory which never should
    /// be changed, because of compatibility with the already installed Torderel programms
    /// </summary>

    public class ConfigDBCompSpec
    {
        /// <summary>
        /// Member names match the five component ID constants below and are numbered 1 to 5 in the
        /// order the getters appear; nothing in this class reads the enum.
        /// </summary>
        public enum DoNotChangeDB_CID
        {
            CPWS0000= 1,
            P0000004= 2,
            P0000000= 3,
            B0000126= 4,
            P0000028= 5

        }

        /// <summary>
        /// Lazily created caches, one per getter; each stays null until its getter is first called
        /// and is then reused for the rest of the process.
        /// </summary>
        private static ConfigDBCompSpec _cpwsFrameworkSpec= null;
        private static ConfigDBCompSpec _lodasSpec= null;
        private static ConfigDBCompSpec _lugSpec= null;
        private static ConfigDBCompSpec _dalySpec= null;
        private static ConfigDBCompSpec _pwsSpec= null; 
#region Never change these Spec for CPWS-FW


        /// <summary>
        /// Each group of three holds the component ID, data category and registry version of one
        /// spec; only LUG_DTA differs from the others, with "Database" instead of "Data".
        /// </summary>
        private static string CPWS_FRAMEWORK_CID= "CPWS0000";
        private static string CPWS_FRAMEWORK_DTA= "Data";
        private static string CPWS_FRAMEWORK_VER= "1.0";

        private static string LODAS_CID= "P0000004";
        private static string LODAS_DTA= "Data";
        private static string LODAS_VER= "2.0";

        private static string LUG_CID= "P0000000";
        private static string LUG_DTA= "Database";
        private static string LUG_VER= "1.0";

        private static string DALY_CID= "B0000126";
        private static string DALY_DTA= "Data";
        private static string DALY_VER= "1.0";

        private static string PWS_CID= "P0000028";
        private static string PWS_DTA= "Data";
        private static string PWS_VER= "1.0";

#endregion

    /// <summary>
    /// Returns the ConfigDBCompSpec for the CPWSFramework.
    /// </summary>
    public static ConfigDBCompSpec GetCpwsFrameworkSpec ()
	{
        // The first call creates the spec and later calls return the very same object, so a change
        // made through its setters is seen by every later caller; the copy constructor gives an
        // independent instance.
        if (_cpwsFrameworkSpec== null)
        {
            _cpwsFrameworkSpec= new ConfigDBCompSpec (CPWS_FRAMEWORK_CID, CPWS_FRAMEWORK_DTA, CPWS_FRAMEWORK_VER);
        }

        return _cpwsFrameworkSpec;
	}

        /// <summary>
        /// Returns the ConfigDBCompSpec for the LODAS.
        /// </summary>
        public static ConfigDBCompSpec GetLodasSpec ()
	{
        if (_lodasSpec== null)
        {
            _lodasSpec= new ConfigDBCompSpec (LODAS_CID, LODAS_DTA, LODAS_VER);
        }

        return _lodasSpec;
	}

        /// <summary>
        /// Returns the ConfigDBCompSpec for the LuG Lohn und Gehalt.
        /// </summary>
        public static ConfigDBCompSpec GetLuGSpec ()
    {
        if (_lugSpec == null)
        {
            _lugSpec = new ConfigDBCompSpec(LUG_CID, LUG_DTA, LUG_VER);
        }

        return _lugSpec;
    }

        /// <summary>
        /// Returns the ConfigDBCompSpec for the LuG Daly Komponente.
        /// </summary>
        public static ConfigDBCompSpec GetDalySpec ()
    {
        if (_dalySpec == null)
        {
            _dalySpec = new ConfigDBCompSpec(DALY_CID, DALY_DTA, DALY_VER);
        }

        return _dalySpec;
    }


        /// <summary>
        /// Returns the ConfigDBCompSpec for the PWS (Personal-Wirtschaftsassistent)
        /// </summary>
        public static ConfigDBCompSpec GetPWSSpec ()
        {
            if (_pwsSpec == null)
            {
                _pwsSpec = new ConfigDBCompSpec(PWS_CID, PWS_DTA, PWS_VER);
            }

            return _pwsSpec;
        }


        public string ComponentId
        { get; set; }
        public string DataCategory
        { get; set; }
        public string RegVersion
        { get; set; }

        /// <summary>
        /// An empty string means there is no sub-component; the three-argument constructor sets it
        /// that way, and ConfigDBNet reads its Length, so it must not be null.
        /// </summary>
        public string SubComponentId
        { get; set; }

        /// <param name="componentId">
        /// Die CID des Softwarepakets.
        /// </param>
        /// <param name="dataCategory">
        /// Eine beliebige Bezeichnung für einen Ordner. Z.B.: main, orig, staff.
        /// </param>
        /// <param name="regVersion">
        /// Die Version des Datenorders. Z.B.: 1.0, 3.5, 3.11
        /// </param>
        public ConfigDBCompSpec (string componentId, string dataCategory, string regVersion)
            : this (componentId, dataCategory, regVersion, "")
        {
        }

        /// <summary>
        /// Stores the four values as given, without checks; the three-argument constructor forwards
        /// here with an empty sub-component ID.
        /// </summary>
        public ConfigDBCompSpec (string componentId, string dataCategory, string regVersion, string subCompId)
        {
            this.ComponentId = componentId;
            this.DataCategory = dataCategory;
            this.RegVersion = regVersion;
            this.SubComponentId = subCompId;
        }

        /// <summary>
        /// Initialize a new ConfigDBCompSpec using another one.
        /// </summary>
        /// <param name="other">Another ConfigDBCompSpec for initialization.</param>
        public ConfigDBCompSpec (ConfigDBCompSpec other)
        {
            // Copies all four values into a new instance, so later changes to other do not reach
            // this one; a null other throws a NullReferenceException here.
            this.ComponentId = other.ComponentId;
            this.DataCategory = other.DataCategory;
            this.RegVersion = other.RegVersion;
            this.SubComponentId = other.SubComponentId;
        }
    }
}
