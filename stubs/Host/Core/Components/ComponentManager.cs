// Stand-in for the host's API: the component manager creates [TypeGuid] classes from the loaded
// plug-in assemblies (the AppDomain's assemblies and the *.dll files beside the program).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace _3S.CoDeSys.Core.Components
{
    public class ComponentManager
    {
        private static readonly ComponentManager _singleton = new ComponentManager2();
        private readonly Dictionary<Guid, Type> _types = new Dictionary<Guid, Type>();
        private readonly HashSet<Assembly> _scanned = new HashSet<Assembly>();
        private bool _besideLoaded;

        public static ComponentManager Singleton
        {
            get { return _singleton; }
        }

        public InstanceFactory InstanceFactory { get; } = new InstanceFactory();

        /// <summary>Whether the user interface starts in the operating system's language.</summary>
        public bool SameStartupCultureAsOS { get; set; } = true;

        /// <summary>The language the user interface starts in when it is not the operating system's.</summary>
        public System.Globalization.CultureInfo SpecificStartupCulture { get; set; } = System.Globalization.CultureInfo.InstalledUICulture;

        public PlugInCache PlugInCache { get; } = new PlugInCache();

        /// <summary>The name of the profile the host was started with.</summary>
        public string ActiveProfileName { get; set; } = "Standard";

        /// <summary>Creates a new instance of the plug-in class marked with this type GUID.</summary>
        public object CreateInstance(Guid typeGuid)
        {
            return Activator.CreateInstance(GetType(typeGuid), true);
        }

        /// <summary>The class marked with this type GUID; throws TypeNotFoundException if none is loaded.</summary>
        public Type GetType(Guid typeGuid)
        {
            lock (_types)
            {
                Type type;
                if (!_types.TryGetValue(typeGuid, out type))
                {
                    Scan();
                    if (!_types.TryGetValue(typeGuid, out type))
                        throw new TypeNotFoundException(typeGuid);
                }
                return type;
            }
        }

        /// <summary>Stand-in's own: the type GUIDs of all loaded plug-in classes that implement the given type, as a loader enumerates them.</summary>
        public Guid[] FindTypeGuids(Type implemented)
        {
            lock (_types)
            {
                Scan();
                return _types.Where(t => implemented.IsAssignableFrom(t.Value) && !t.Value.IsAbstract)
                    .OrderBy(t => t.Value.FullName).Select(t => t.Key).ToArray();
            }
        }

        private void Scan()
        {
            if (!_besideLoaded)
            {
                _besideLoaded = true;
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                foreach (string file in Directory.GetFiles(dir, "*.dll"))
                {
                    try { Assembly.LoadFrom(file); }
                    catch (Exception) { /* not a .NET assembly or not loadable: no plug-in */ }
                }
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!_scanned.Add(assembly) || assembly.IsDynamic)
                    continue;
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                catch (Exception) { continue; }
                foreach (Type type in types)
                {
                    TypeGuidAttribute attr;
                    try { attr = type.GetCustomAttributes(typeof(TypeGuidAttribute), false).FirstOrDefault() as TypeGuidAttribute; }
                    catch (Exception) { continue; }
                    if (attr != null && type.IsClass && !_types.ContainsKey(attr.Guid))
                        _types.Add(attr.Guid, type);
                }
            }
        }
    }
}
