/*
 * Stand-in for the framework's configuration store: components by id with product data, program,
 * log and config paths, data categories with an active directory, and machine and current-user key
 * sections with nested keys and entries. Kept in memory and filled by the host.
 */
using System;
using System.Collections.Generic;

namespace Torderel.ConfigDB
{
    public enum ConfigKeySection
    {
        ConfigKeySectionComponent
    }

    public interface IConfigEntry
    {
        object Value { get; set; }
    }

    public interface IConfigKey
    {
        IConfigKey GetKey(string name);
        /// <summary>Null for an unknown entry.</summary>
        IConfigEntry GetEntry(string name);
    }

    public interface IConfigAvailableDirectory
    {
        string PathDnc { get; }
    }

    public interface IConfigDataCategory
    {
        IConfigAvailableDirectory GetActiveDirectory();
    }

    public interface IConfigComponent
    {
        string ProductName { get; }
        string ProductVersion { get; }
        string ProgPath { get; }
        string LogPath { get; }
        string ConfigPath { get; }
        IConfigDataCategory GetDataCategory(string name);
        IConfigKey GetAppSectionMachine(ConfigKeySection section);
        IConfigKey GetAppSectionCurrentUser(ConfigKeySection section);
    }

    public interface IConfigDB
    {
        /// <summary>An unknown id throws.</summary>
        IConfigComponent GetComponent(string componentId);
    }

    public interface IConfigDBManager
    {
        IConfigDB ConfigDB { get; }
    }

    public class ConfigEntry : IConfigEntry
    {
        public object Value { get; set; }
    }

    public class ConfigKey : IConfigKey
    {
        private readonly Dictionary<string, ConfigKey> _keys = new Dictionary<string, ConfigKey>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, ConfigEntry> _entries = new Dictionary<string, ConfigEntry>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The sub key of that name, made when missing.</summary>
        public ConfigKey AddKey(string name)
        {
            if (!_keys.ContainsKey(name))
            {
                _keys[name] = new ConfigKey();
            }
            return _keys[name];
        }

        public void SetEntry(string name, object value)
        {
            _entries[name] = new ConfigEntry { Value = value };
        }

        public IConfigKey GetKey(string name)
        {
            if (!_keys.ContainsKey(name))
            {
                throw new KeyNotFoundException("Key '" + name + "' not found");
            }
            return _keys[name];
        }

        public IConfigEntry GetEntry(string name)
        {
            ConfigEntry entry;
            return _entries.TryGetValue(name, out entry) ? entry : null;
        }
    }

    public class ConfigAvailableDirectory : IConfigAvailableDirectory, IConfigDataCategory
    {
        public string PathDnc { get; set; }

        public IConfigAvailableDirectory GetActiveDirectory()
        {
            return this;
        }
    }

    public class ConfigComponent : IConfigComponent
    {
        private readonly Dictionary<string, ConfigAvailableDirectory> _categories = new Dictionary<string, ConfigAvailableDirectory>(StringComparer.OrdinalIgnoreCase);

        public ConfigComponent(string componentId)
        {
            ComponentId = componentId;
            Machine = new ConfigKey();
            CurrentUser = new ConfigKey();
        }

        public string ComponentId { get; private set; }
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string ProgPath { get; set; }
        public string LogPath { get; set; }
        public string ConfigPath { get; set; }
        public ConfigKey Machine { get; private set; }
        public ConfigKey CurrentUser { get; private set; }

        /// <summary>Sets the active directory of a data category.</summary>
        public void SetDataCategory(string name, string activeDirectory)
        {
            _categories[name] = new ConfigAvailableDirectory { PathDnc = activeDirectory };
        }

        public IConfigDataCategory GetDataCategory(string name)
        {
            if (!_categories.ContainsKey(name))
            {
                throw new KeyNotFoundException("Data category '" + name + "' not found");
            }
            return _categories[name];
        }

        public IConfigKey GetAppSectionMachine(ConfigKeySection section)
        {
            return Machine;
        }

        public IConfigKey GetAppSectionCurrentUser(ConfigKeySection section)
        {
            return CurrentUser;
        }
    }

    public class ConfigDBManager : IConfigDBManager, IConfigDB
    {
        private readonly Dictionary<string, ConfigComponent> _components = new Dictionary<string, ConfigComponent>(StringComparer.OrdinalIgnoreCase);

        public IConfigDB ConfigDB
        {
            get { return this; }
        }

        /// <summary>The component of that id, made when missing.</summary>
        public ConfigComponent AddComponent(string componentId)
        {
            if (!_components.ContainsKey(componentId))
            {
                _components[componentId] = new ConfigComponent(componentId);
            }
            return _components[componentId];
        }

        public IConfigComponent GetComponent(string componentId)
        {
            if (!_components.ContainsKey(componentId))
            {
                throw new KeyNotFoundException("Component '" + componentId + "' not found");
            }
            return _components[componentId];
        }
    }
}
