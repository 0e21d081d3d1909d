/*
 * Reads the folders, product data and named settings of one installed component from the
 * configuration store, for the component that a ConfigDBCompSpec selects. The constructor does all
 * lookups once and keeps the results in fields; the properties only return those values, and the
 * directory properties also take the sub-component ID into account. Settings are read and written
 * through two key sets, one for the current user and one for the machine. GetProperty and
 * SetProperty try the user set first and fall back to the machine set.
 */
using System;

using Torderel.ConfigDB;

namespace De.Torderel.CPWS.Framework.Utils
{
    /// <summary>
    /// Implementation of the access to all informations relevant for a TORDEREL product.
    /// </summary>
    public class ConfigDBNet : IConfigDBNet
    {
        private ConfigDBCompSpec _cmpSpec;

        private string _progDir;
        private string _logDir;
        private string _konfigDir;
        private string _progName;
        private string _version;
        private string _actDataDir;

        private IConfigKey _cfgCustomProperties;
        private IConfigKey _cfgAdminProperties;

        public string ComponentId 
        { 
            get { return _cmpSpec.ComponentId; }
        }
        public string DataCategory
        { 
            get { return _cmpSpec.DataCategory; }
        }
    
        public string RegVersion 
        { 
            get { return _cmpSpec.RegVersion; }
        }
        public string ProgDir
        {
            get
            {
                return HelperRoutines.AppendWithSep(_progDir, "\\", _cmpSpec.SubComponentId);
            }
        }
    
        public string LogDir
        {
            get
            {
                return HelperRoutines.AppendWithSep(_logDir, "\\", _cmpSpec.SubComponentId);
            }
        }
        public string KonfigDir
        {
            get
            {
                return HelperRoutines.AppendWithSep(_konfigDir, "\\", _cmpSpec.SubComponentId);
            }
        }
        public string ProgName 
        { 
            get { return _progName; }
        }
        public string Version 
        { 
            get { return _version; }
        }
  
        public string CurrentActiveDataDir 
        { 
            get { return _actDataDir; }
        }

        public string SubComponentId
        {
            get { return _cmpSpec.SubComponentId; }
        }

        public ConfigDBNet(ConfigDBCompSpec cmpSpec)
        {

            // The spec is copied so that later changes to the caller's instance, such as a shared
            // one from the static getters, do not alter this object.
            _cmpSpec = new ConfigDBCompSpec(cmpSpec);

            IConfigComponent cmp = Globals.ConfigDBManager.ConfigDB.GetComponent(cmpSpec.ComponentId);

            // The log and config paths are read in their own try blocks, so a failure leaves only
            // that field null while construction goes on; product name, version and program path
            // are not guarded, and a failure there stops the constructor.
            try

            {
                _logDir = cmp.LogPath;

            }
            catch
            {
            }
            try

            {
                _konfigDir = cmp.ConfigPath;
            }

            catch
            {
            }
            _progName = cmp.ProductName;
            _version = cmp.ProductVersion;
            _progDir = cmp.ProgPath;
            try
            {
                // The sub-component ID is appended to the category name after a dot, so "Data"
                // with "X1" becomes "Data.X1"; any failure in this lookup leaves the active data
                // folder as an empty string.
                string catName = cmpSpec.DataCategory;
                if (cmpSpec.SubComponentId.Length > 0)
                {
                    catName += "." + _cmpSpec.SubComponentId;
                }
                IConfigDataCategory cat = cmp.GetDataCategory(catName);
                IConfigAvailableDirectory dir = cat.GetActiveDirectory();
                _actDataDir = dir.PathDnc;
            }

            catch
            {
                _actDataDir = string.Empty;
            }
            // The machine key set is not guarded, so a failure here stops construction. The user
            // key set below is guarded and may stay null; user-level calls then fail, and the
            // fallbacks in GetProperty and SetProperty move on to the machine set.
            _cfgAdminProperties = cmp.GetAppSectionMachine(ConfigKeySection.ConfigKeySectionComponent);
            if (cmpSpec.SubComponentId.Length > 0)
            {
                _cfgAdminProperties = _cfgAdminProperties.GetKey(cmpSpec.SubComponentId);
            }

            try
            {
                _cfgCustomProperties = cmp.GetAppSectionCurrentUser(ConfigKeySection.ConfigKeySectionComponent);
                if (cmpSpec.SubComponentId.Length > 0)
                {
                    _cfgCustomProperties = _cfgCustomProperties.GetKey(cmpSpec.SubComponentId);
                }
            }

            catch
            {
            }
        }
        public void SetAdminProperty(string propName, string propValue)
        {
            IConfigEntry entry = GetConfigEntry(_cfgAdminProperties, propName);
            entry.Value = propValue;
        }
        public string GetAdminProperty(string propName)
        {
            IConfigEntry entry = GetConfigEntry(_cfgAdminProperties, propName);
            // string.Concat turns a null value into an empty string.
            return string.Concat(entry.Value);
        }
        private void SetCustomProperty(string propName, string propValue)
        {
            IConfigEntry entry = GetConfigEntry(_cfgCustomProperties, propName);
            entry.Value = propValue;
        }
        private string GetCustomProperty(string propName)
        {
            IConfigEntry entry = GetConfigEntry(_cfgCustomProperties, propName);
            return string.Concat(entry.Value);
        }
        /// <summary>
        /// Entries are only looked up, never created, so setting a property whose entry is absent
        /// throws ConfigException just as reading it does.
        /// </summary>
        private IConfigEntry GetConfigEntry( IConfigKey k, string propName)
        {
            IConfigEntry res = k.GetEntry(propName);
            if (res == null)
            {
                throw new ConfigException("Property '" + propName + "' is not provided");
            }
            return res;
           
        }

        /// <summary>
        /// Any exception from the user set leads to the machine set, whether the entry is missing
        /// or the set was never loaded; if the machine set has no entry either, its ConfigException
        /// reaches the caller.
        /// </summary>
        public string GetProperty(string propName)
        {
            try
            {
                return GetCustomProperty(propName);
            }
            catch
            {
                return GetAdminProperty(propName);
            }
        }
        /// <summary>
        /// The value goes to the user set when that set has the entry, and otherwise to the machine
        /// set; if neither has it, ConfigException is thrown.
        /// </summary>
        public void SetProperty(string propName, string value)
        {
            try
            {
                 SetCustomProperty(propName, value);
            }
            catch
            {
                SetAdminProperty(propName, value);
            }
        }

    }
}
