/*
 * Path settings with an extra read-only preferred path that uses the existing path or a default.
 */
using System.Windows;

namespace GardeNor.Frame.Plugin.Util
{
    public interface ISpecialPaths
    {
        string PreferredPath { get; set; }

        string ExistingOrDefaultPreferredPath { get; }

        string LastSelectedPath { get; set; }
    }
}
