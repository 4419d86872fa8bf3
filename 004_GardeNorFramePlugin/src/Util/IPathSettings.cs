/*
 * Holds a preferred path and the last selected path as settable strings.
 */
namespace GardeNor.Frame.Plugin.Util
{
    public interface IPathSettings
    {
        string PreferredPath { get; set; }

        string LastSelectedPath { get; set; }

    }
}
