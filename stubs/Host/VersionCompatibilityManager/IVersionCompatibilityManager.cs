// Stand-in for the host's API: decides which versions of devices and libraries an opened project
// uses.
namespace _3S.CoDeSys.VersionCompatibilityManager
{
    public enum VersionSelectionMode { Prompt, UpdateSilentTakeLastVersion, KeepVersions }

    public interface IVersionCompatibilityManager
    {
        void SetVersionSelectionMode(VersionSelectionMode mode);
    }
}
