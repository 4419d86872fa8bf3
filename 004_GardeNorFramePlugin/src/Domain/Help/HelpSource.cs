/*
 * Finds the help folder for a language by reading a HelpSource.xml file in the given folder, in
 * which each HelpSource element pairs a Language with a Directory. It returns an empty string when
 * the file is missing, no entry matches or reading fails, and it logs the first and last cases.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GardeNor.Frame.Plugin.Domain.Help
{
    public class HelpSource
    {
        public const string HELP_INFORMATION_DIRECTORY_FILE = "HelpSource.xml";

        private readonly string helpInformationDirectory;

        public HelpSource(string folder)
        {
            // The base folder always ends with a separator, so file and directory names can simply
            // be appended to it.
            helpInformationDirectory = folder + (folder.EndsWith("" + Path.DirectorySeparatorChar) ? string.Empty : "" + Path.DirectorySeparatorChar);
        }

        public string GetHelpDirectory(string languageKey)
        {
            string helpSourceFile = helpInformationDirectory + HELP_INFORMATION_DIRECTORY_FILE;
            if (!File.Exists(helpSourceFile))
            {
                Plugin.Logging.Log.Error(string.Format("The file {0} does not exist. HelpSource could not be found for language {1}.", helpSourceFile, languageKey));
                return string.Empty;
            }
            
            try
            {
                XDocument xDocument = XDocument.Load(helpSourceFile);
                string directory = string.Empty;
                // The first HelpSource whose Language equals the key exactly and which has a
                // Directory wins. A match without a Directory keeps the search going.
                foreach (XElement child in xDocument.Descendants("HelpSource"))
                {
                    XElement langChild = child.Element("Language");
                    if ((langChild != null) && (langChild.Value.Equals(languageKey)))
                    {
                        XElement directoryChild = child.Element("Directory");
                        if(directoryChild != null)
                        {
                            directory = directoryChild.Value;
                            break;
                        }
                    }
                }
    
                if(string.IsNullOrEmpty(directory)) 
                    return string.Empty;

                // With base "C:\h\", "..\x" becomes "C:\h\..\x" and ".\x" becomes "C:\h\x". A
                // rooted value (a drive or a root) or one starting with "\\" is treated as absolute and returned
                // unchanged.
                if (directory.StartsWith(".." + Path.DirectorySeparatorChar))
                    return helpInformationDirectory + directory;
                
                if (directory.StartsWith("." + Path.DirectorySeparatorChar))
                    return helpInformationDirectory + directory.Substring(2);

                if (Path.IsPathRooted(directory))
                    return directory;

                if (directory.StartsWith(@"\\"))
                    return directory;

                return helpInformationDirectory + directory;
    
            }
            catch (Exception e)
            {
                Plugin.Logging.Log.Error( string.Format("HelpSource for language {1} could not be found in file {0}.", helpSourceFile, languageKey), e);
                return string.Empty;
            }            
        }
    }
}
