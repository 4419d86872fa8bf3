/*
 * Saves and restores print page settings as a byte array value under a fixed subkey of the option
 * storage. SetPageSettings serialises the settings with BinaryFormatter. GetPageSettings
 * deserialises them through a binder that admits only a narrow set of types. When nothing is
 * stored, or the stored paper size is custom, it returns the default printer's page settings
 * instead.
 */
using System;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Options;

namespace GardeNor.Frame.Plugin.CoDeSys.Report
{
    public class PageSettingsService : IPageSettingsService
    {
        private const string PAGE_SETTINGS = "PageSettings";
        private const string SUB_KEY = "GardeNorReportSettings";

        private IOptionKey OptionKey
        {
            get
            {
                // Evaluated afresh on every access, so each read or write looks up the root and
                // opens or creates the subkey again.
                return SystemInstances.OptionStorage.GetRootKey((OptionRoot)5).CreateSubKey(SUB_KEY);
            }
        }

        public PageSettings GetPageSettings()
        {
            // The value must exist and be a byte array before the cast below; otherwise the
            // printer defaults are used.
            if (OptionKey.HasValue(PAGE_SETTINGS, typeof(byte[])))
            {
                var bytes = (byte[])OptionKey[PAGE_SETTINGS];
                using (var stream = new MemoryStream(bytes))
                {
                    var formatter = new BinaryFormatter { Binder = new PrintingTypesBinder() };
                    var pageSettings = (PageSettings)formatter.Deserialize(stream);
                    // A custom paper size discards the whole stored object, not just its paper
                    // size, in favour of the current printer defaults.
                    if (pageSettings.PaperSize.Kind == PaperKind.Custom)
                        pageSettings = new PrinterSettings().DefaultPageSettings;
                    return pageSettings;
                }
            }
            else
                return new PrinterSettings().DefaultPageSettings;
        }

        public void SetPageSettings(PageSettings pageSettings)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, pageSettings);
                OptionKey[PAGE_SETTINGS] = stream.ToArray();
            }
        }

        /// <summary>
        /// Resolves each serialised type name and rejects anything outside the allowed set. The
        /// SerializationException is not caught in GetPageSettings, so it reaches that method's
        /// caller.
        /// </summary>
        private sealed class PrintingTypesBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
                if (type != null && IsAllowed(type))
                    return type;
                throw new SerializationException("Unexpected type in stored page settings.");
            }

            private static bool IsAllowed(Type type)
            {
                // Arrays are judged by their element type, recursively; for example int[][] leads
                // to int[] and then to int, which is primitive and allowed.
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                return type.IsPrimitive || type == typeof(string) || type.Namespace == "System.Drawing.Printing";
            }
        }
    }
}
