/*
 * Reaches CODESYS option editors and option storage through fixed component and key GUIDs. The two
 * getters create a component by GUID and cast it to an option editor, so a component of another
 * type makes the cast throw. The setter writes the project extraction path into the user option
 * root.
 */
using System;
using System.Windows.Forms;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Options;

namespace GardeNor.Frame.Plugin.CoDeSys
{
    public class OptionService
    {
        public IOptionEditor GetFileCommandsOptionEditor()
        {
            var guid = new Guid("{022CB385-DE3F-428d-88B1-2FA512070342}");
            var objFileCommandsOptionEditor = ComponentManager.Singleton.CreateInstance(guid);

            // A hard cast, so the method never returns null for a wrong type. It throws instead.
            return (IOptionEditor) objFileCommandsOptionEditor;
        }

        public Control GetOnlineCommandsSourceDownloadOptionEditor()
        {
            var guid = new Guid("{C35CA7DD-84A8-4ecc-A972-F1C8D070A075}");
            var objSourceDownloadEditor = ComponentManager.Singleton.CreateInstance(guid);

            IOptionEditor oec = (IOptionEditor)objSourceDownloadEditor;
            // Only the editor's control is returned, so the caller gets the UI and not the editor
            // object.
            return oec.CreateControl();
        }

        public static void SetExtractProjectLocationOption(string path)
        {
            /* set project extracting path */
            const string SUB_KEY = "ExtractProjectLocation";
            const string OPT_KEY = "{E93963DB-3847-4430-AD38-685BBD450300}";

            var root = SystemInstances.OptionStorage.GetRootKey(OptionRoot.User);
            // If the root key or the subkey is missing, the path is silently not stored.
            if (root != null)
            {
                var subKey = root.CreateSubKey(OPT_KEY);
                if (subKey != null)
                {
                    // The value is written under the fixed subkey name inside the option key,
                    // replacing any earlier path.
                    subKey[SUB_KEY] = path;
                }
            }
        }
    }
}
