using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace GardeNor.Frame.Plugin.Localisation
{
    /// <summary>
    /// Looks up the texts of the LanguageFiles resources for a culture and tells when the culture
    /// changes.
    /// </summary>
    public class LocalizeDictionary
    {
        private static readonly LocalizeDictionary instance = new LocalizeDictionary();

        private readonly Dictionary<string, ResourceManager> resourceManagers = new Dictionary<string, ResourceManager>();
        private CultureInfo culture = CultureInfo.CurrentUICulture;

        private LocalizeDictionary()
        {
        }

        public static LocalizeDictionary Instance
        {
            get { return instance; }
        }

        public event EventHandler CultureChanged;

        /// <summary>
        /// The culture used where an extension forces none; setting another one raises CultureChanged.
        /// </summary>
        public CultureInfo Culture
        {
            get { return culture; }
            set
            {
                if (value == null || value.Equals(culture))
                    return;

                culture = value;
                var handler = CultureChanged;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns the resource <paramref name="resourceKey"/> of the dictionary (the resource file
        /// name, e.g. "Project") in the named assembly, this one when none is named; default(T)
        /// when the dictionary or the key does not exist.
        /// </summary>
        public T GetLocizedObject<T>(string resourceAssembly, string resourceDictionary, string resourceKey, CultureInfo cultureToUse)
        {
            ResourceManager resourceManager = GetResourceManager(resourceAssembly, resourceDictionary);
            if (resourceManager == null || string.IsNullOrEmpty(resourceKey))
                return default(T);

            object value = resourceManager.GetObject(resourceKey, cultureToUse ?? Culture);
            return value is T ? (T)value : default(T);
        }

        private ResourceManager GetResourceManager(string resourceAssembly, string resourceDictionary)
        {
            Assembly assembly = string.IsNullOrEmpty(resourceAssembly)
                                    ? typeof(LocalizeDictionary).Assembly
                                    : AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == resourceAssembly)
                                      ?? Assembly.Load(resourceAssembly);
            string cacheKey = assembly.FullName + "|" + resourceDictionary;

            lock (resourceManagers)
            {
                ResourceManager resourceManager;
                if (!resourceManagers.TryGetValue(cacheKey, out resourceManager))
                {
                    const string suffix = ".resources";
                    string resourceName = assembly.GetManifestResourceNames()
                                                  .FirstOrDefault(name => name.EndsWith("." + resourceDictionary + suffix, StringComparison.Ordinal));
                    if (resourceName != null)
                        resourceManager = new ResourceManager(resourceName.Substring(0, resourceName.Length - suffix.Length), assembly);
                    resourceManagers[cacheKey] = resourceManager;
                }
                return resourceManager;
            }
        }
    }
}
