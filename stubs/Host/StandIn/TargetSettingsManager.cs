// Stand-in for the host's API: target settings by device identification, as the project file gives them.
using System.Collections.Generic;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.Core.TargetSettings;

namespace _3S.CoDeSys.StandIn
{
    public class TargetSettingsManager : ITargetSettingsManager, ITargetSettingsProvider
    {
        private readonly Dictionary<string, TargetSettings> _settings = new Dictionary<string, TargetSettings>();

        public ITargetSettingsProvider Settings
        {
            get { return this; }
        }

        public ITargetSettings GetTargetSettingsById(IDeviceIdentification deviceIdentification)
        {
            TargetSettings settings;
            return _settings.TryGetValue(Key(deviceIdentification), out settings) ? settings : null;
        }

        /// <summary>Sets one setting ("section\name") of the target with this identification.</summary>
        public void Set(IDeviceIdentification deviceIdentification, string path, string value)
        {
            string key = Key(deviceIdentification);
            if (!_settings.ContainsKey(key))
                _settings.Add(key, new TargetSettings());
            _settings[key].Values[path] = value;
        }

        /// <summary>The settings of the target with this identification, path to value.</summary>
        public IDictionary<string, string> Get(IDeviceIdentification deviceIdentification)
        {
            TargetSettings settings;
            return _settings.TryGetValue(Key(deviceIdentification), out settings) ? settings.Values : new Dictionary<string, string>();
        }

        private static string Key(IDeviceIdentification identification)
        {
            return identification.Type + "/" + identification.Id;
        }

        private class TargetSettings : ITargetSettings
        {
            public readonly Dictionary<string, string> Values = new Dictionary<string, string>();

            public bool GetBoolValue(string path, bool defaultValue)
            {
                string value;
                bool result;
                return Values.TryGetValue(path, out value) && bool.TryParse(value, out result) ? result : defaultValue;
            }
        }
    }
}
