// Stand-in for the host's API: what the host knows of its plug-ins. Here every plug-in is one of
// the loaded assemblies, at the version of the host stand-in; its cultures are the satellite
// resource folders beside the program, and English.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace _3S.CoDeSys.Core.Components
{
    public class PlugInName
    {
        public PlugInName(Guid guid, Version version)
        {
            Guid = guid;
            Version = version;
        }

        public Guid Guid { get; private set; }

        public Version Version { get; private set; }
    }

    public class PlugInInformation
    {
        internal PlugInInformation(PlugInName name, CultureInfo[] cultures)
        {
            Name = name;
            CulturesFast = cultures;
        }

        public PlugInName Name { get; private set; }

        /// <summary>The user-interface languages the plug-in has texts for.</summary>
        public CultureInfo[] CulturesFast { get; private set; }
    }

    public class PlugInCache
    {
        public IEnumerable<Version> GetPlugInVersions(Guid plugInGuid)
        {
            return new[] { typeof(PlugInCache).Assembly.GetName().Version };
        }

        public PlugInInformation GetPlugInInformation(PlugInName name)
        {
            var cultures = new List<CultureInfo> { CultureInfo.GetCultureInfo("en") };
            foreach (string dir in Directory.GetDirectories(AppDomain.CurrentDomain.BaseDirectory))
            {
                CultureInfo culture;
                try { culture = CultureInfo.GetCultureInfo(Path.GetFileName(dir)); }
                catch (CultureNotFoundException) { continue; }
                if (Directory.GetFiles(dir, "*.resources.dll").Length > 0 && !cultures.Any(c => c.Name == culture.Name))
                    cultures.Add(culture);
            }
            return new PlugInInformation(name, cultures.ToArray());
        }

        /// <summary>The type guids of the loaded [TypeGuid] classes that implement the type of this full name.</summary>
        public Array GetTypesFast(string stInterfaceFullName, object filter)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(stInterfaceFullName, false)).FirstOrDefault(t => t != null);
            return type == null ? new Guid[0] : ComponentManager.Singleton.FindTypeGuids(type);
        }
    }
}
