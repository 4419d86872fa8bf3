// Stand-in for the host's API: the settings a target (device type) gives the host, by device identification.
using _3S.CoDeSys.Core.Device;

namespace _3S.CoDeSys.Core.TargetSettings
{
    public interface ITargetSettings
    {
        /// <summary>The setting at this path ("section\name"), or the default when the target has none.</summary>
        bool GetBoolValue(string path, bool defaultValue);
    }

    public interface ITargetSettingsProvider
    {
        /// <summary>The target's settings, or null for a device without target settings.</summary>
        ITargetSettings GetTargetSettingsById(IDeviceIdentification deviceIdentification);
    }

    public interface ITargetSettingsManager
    {
        ITargetSettingsProvider Settings { get; }
    }
}
