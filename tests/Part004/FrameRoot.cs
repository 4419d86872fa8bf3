using System;
using System.IO;
using System.Reflection;

namespace Tests.Part004
{
    /// <summary>
    /// The frame's root folder as the program sees it when started from the tests' output
    /// (SpecialPaths.RootPath: one above the program's folder), where the build ships NewGUI.
    /// </summary>
    public static class FrameRoot
    {
        public static string Path
        {
            get { return System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..")) + System.IO.Path.DirectorySeparatorChar; }
        }

        public static string NewGUI
        {
            get { return Path + "NewGUI"; }
        }

        /// <summary>An internal class of the frame, created as the frame creates it.</summary>
        public static object Create(string typeName, params object[] args)
        {
            Type type = typeof(GardeNor.Frame.Plugin.UserMessage).Assembly.GetType(typeName, true);
            return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
        }

        /// <summary>The frame's settings (Properties.Settings.Default, internal to the frame).</summary>
        public static System.Configuration.ApplicationSettingsBase Settings
        {
            get
            {
                Type type = typeof(GardeNor.Frame.Plugin.UserMessage).Assembly.GetType("GardeNor.Frame.Plugin.Properties.Settings", true);
                return (System.Configuration.ApplicationSettingsBase)type.GetProperty("Default", BindingFlags.Static | BindingFlags.Public).GetValue(null);
            }
        }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
        }

        public static string TempFolder()
        {
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "p004-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
