/*
 * Static helpers for startup settings. They pick the UI culture from the CODESYS component manager
 * or from the OS, map one language code for the registry, and read registry keys to tell whether a
 * product is installed and whether the installation allows the registry access it needs.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using _3S.CoDeSys.Core.Components;
using Microsoft.Win32;
using JaldeMex.M_SolutionDesigner.Constants;

namespace JaldeMex.M_SolutionDesigner.Common
{
    static class Helper
    {
        internal static CultureInfo GetUserSelectedCultureInfo()
        {
            // The as-cast gives null when the singleton is not a ComponentManager2, and the
            // installed OS UI culture is used then. The component manager's own culture wins only
            // when it is set to differ from the OS.
            ComponentManager2 cm2 = ComponentManager.Singleton as ComponentManager2;
            CultureInfo ci = null;

            if (cm2 != null && cm2.SameStartupCultureAsOS == false)
            {
                ci = cm2.SpecificStartupCulture;
            }
            else
            {
                ci = CultureInfo.InstalledUICulture;
            }

            return ci;
        }

        /// <summary>
        /// Chooses the culture the same way as GetUserSelectedCultureInfo and returns its
        /// three-letter Windows language name.
        /// </summary>
        internal static String GetIXMETORLanguageAsThreeLetterWindowsCode()
        {
            ComponentManager2 cm2 = ComponentManager.Singleton as ComponentManager2;
            CultureInfo ci = null;

            if (cm2 != null && cm2.SameStartupCultureAsOS == false)
            {
                ci = cm2.SpecificStartupCulture;
            }
            else
            {
                ci = CultureInfo.InstalledUICulture;
            }

            return ci.ThreeLetterWindowsLanguageName;
        }

        internal static bool IsVijeoDesignerInstalled
        {
            get
            {
                // Only whether the subkey opens matters: it is disposed at once and no values are
                // read from it.
                using (RegistryKey ciRegRootkey = Registry.LocalMachine.OpenSubKey(@"Software\JaldeMex\Vijeo-Designer\"))
                {
                    if (ciRegRootkey == null)
                    {
                        //no Vijeo Designer installed
                        return false;
                    }
                }
                
                return true;
            }
        }

        /// <summary>
        /// code in der registry für die sprachleiste wirklich umsetzen
        /// 
        /// der FW setzt 0x0004(=4), die Registry aber 0x0804(=2052) für Chinesisch
        /// </summary>
        internal static int RegBrickLCID(int lcid)
        {
            return (lcid == 0x0004) ? 0x0804 : lcid;
        }

        internal static  bool userAccessRightsOk()
        {
            // Eintrag HKLM\SOFTWARE\...\Install\UserInstallation:
            //     - wenn der Eintrag FEHLT, dann ist die SystemAdmin-Installation
            //     - wenn der Eintrag VORHANDEN, dann ist die User-Installation
            bool systemAdminInstall = false;
            bool winSystemCanWriteToDefaultHkuHive = false;

            String entryDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            String ProgramFiles = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles);

            try
            {
                // Test on HKU\.DEFAULT\SOFTWARE\...  RW
                String testKey = @"HKEY_USERS\.DEFAULT\SOFTWARE\JaldeMex\" + IXMETORConst.prodName + @"\" + IXMETORConst.prodVers + @"\Language\Preferred";
                // Reading the LCID and writing the same value back proves write access without
                // changing anything. Any exception counts as no write access, such as a missing
                // key returning null to the int cast.
                int lcid = (int)Registry.GetValue(testKey, "LCID", -1);
                Registry.SetValue(testKey, "LCID", lcid);
                winSystemCanWriteToDefaultHkuHive = true;
            }
            catch
            {
                winSystemCanWriteToDefaultHkuHive = false;
            }

            try
            {
                // Test for HKLM & User installation
                // HKLM
                String testKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\JaldeMex\" + IXMETORConst.prodName + @"\" + IXMETORConst.prodVers + @"\Install";
                String value = (string)Registry.GetValue(testKey, "UserInstallation", "noUserInstallation");
                // Only the exact default string, which is returned when the value is absent, marks
                // an admin install. Any stored value marks a user installation.
                if (value == "noUserInstallation")
                {
                    // es ist die SystemAdmin-Installation gemacht worden, hier gibt's nichts weiter zu prüfen
                    systemAdminInstall = true;
                }
                else
                {
                    // die UserInstallation wird bevorzugt
                    systemAdminInstall = false;
                }
            }
            catch
            {
                systemAdminInstall = false;
            }

            // die SystemAdmin-Installation ist in Ordnung, wenn der WinSystem-Benutzer HKU-RW-Zugriff hat
            // die UserInstallation ist in Ordnung
            return winSystemCanWriteToDefaultHkuHive || ! systemAdminInstall;
        }
    }
}
