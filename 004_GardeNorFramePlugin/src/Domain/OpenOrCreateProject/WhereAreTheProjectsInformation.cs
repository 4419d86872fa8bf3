/*
 * Reads a project-information XML file from a given directory and turns it into a list of project
 * folders, each with a display name and an existing absolute directory. Parsing is one forward
 * pass with an XmlReader. Strings elements fill a dictionary of localized names for the requested
 * language, keyed by namespace and identifier. ProjectsFolder elements add folders whose
 * directories are resolved against the file's directory. After the pass, display names that match
 * a dictionary key are replaced by the localized text; the fields holding results are only
 * replaced when a non-empty root is parsed.
 */
namespace GardeNor.Frame.Plugin.Domain.OpenOrCreateProject
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;

    using GardeNor.Frame.Plugin.Logging;

    /// <summary>
    /// Class for reading project information.
    /// </summary>
    public class WhereAreTheProjectsInformation
    {
        // Name of the project information file which is read
        // from the given directory.
        private static string PROJECT_INFORMATION_FILE = "ProjectInformation.xml";

        /// <summary>
        /// Set on each read and used by CheckDirectory to resolve relative folder paths.
        /// </summary>
        private string _projectInformationRootDirectory = null;

        /// <summary>
        /// Stays null until a non-empty root has been entered, so a missing file or an empty root
        /// yields null on a fresh instance.
        /// </summary>
        private IList<ProjectsFolder> _projectFoldersList = null;

        /// <summary>
        /// Maps keys of the form namespace, colon, identifier to the text for the requested
        /// language.
        /// </summary>
        private Dictionary<string, string> _locatedFolderNames = null;

        /// <summary>
        /// Read the xml data from file
        /// and put it into project Folder list.
        /// </summary>
        /// <param name="directory">Directory of the file.</param>
        /// <param name="language">Language the strings will be read for.</param>
        /// <returns>
        /// List of possible project folders.
        /// </returns>
        public IList<ProjectsFolder> ReadProjectInformation(string directory, string language)
        {
            string path = directory + Path.DirectorySeparatorChar + PROJECT_INFORMATION_FILE;
            FileInfo file = new FileInfo(path);
            // The root directory is stored before the existence check, so it changes even when no
            // file is found.
            _projectInformationRootDirectory = directory;
            // A missing file is not an error: the previous list, or null, is returned without
            // logging.
            if (file.Exists)
            {
                FileStream fileStream = null;
                try
                {
                    fileStream = file.OpenRead();
                    try
                    {
                        ParseXmlFile(fileStream, language);
                        // Runs only after the whole file is parsed, so Strings elements may appear
                        // after the folders they name.
                        ReplaceIdentifiers();
                    }
                    catch (Exception ex)
                    {
                        // Any failure, such as a wrong root name or a repeated string key, ends
                        // parsing here. Folders added before the failure stay in the returned
                        // list, and their names are not localized.
                        Log.Error(ex);
                        Log.Error(string.Format("Failed to parse {0}", PROJECT_INFORMATION_FILE), ex);
                    }
                }
                finally
                {
                    if (fileStream != null)
                        fileStream.Close();
                }
            }
            return _projectFoldersList;
        }

        /// <summary>
        /// Parse XML file.
        /// </summary>
        /// <param name="stream">
        /// XML file to parse.
        /// </param>
        /// <param name="language">
        /// Language for which the strings should be read.
        /// </param>
        private void ParseXmlFile(Stream stream, string language)
        {
            XmlTextReader textReader = new XmlTextReader(stream);
            // DTDs are ignored and no resolver is set, so no external resource is fetched while
            // reading.
            textReader.DtdProcessing = DtdProcessing.Ignore;
            textReader.XmlResolver = null;
            XmlReader xmlReader = textReader;
            // The root is checked before it is entered: afterwards the reader stands on its first
            // child.
            xmlReader.MoveToContent();
            bool rootIsEmpty = xmlReader.IsEmptyElement;
            // Throws XmlException if the root is not ProjectsInformation, and
            // ReadProjectInformation catches and logs it.
            xmlReader.ReadStartElement("ProjectsInformation");
            if (!rootIsEmpty)
            {
                _projectFoldersList = new List<ProjectsFolder>();
                _locatedFolderNames = new Dictionary<string, string>();
                // Loops while the reader stands on a Strings or ProjectsFolder start tag; the two
                // kinds may come in any order and any number of times.
                while (xmlReader.IsStartElement("Strings") || xmlReader.IsStartElement("ProjectsFolder"))
                {
                    if (xmlReader.IsStartElement("Strings"))
                    {
                        ReadStrings(xmlReader, language);
                    }

                    if (xmlReader.IsStartElement("ProjectsFolder"))
                    {
                        ReadProjectFolder(xmlReader);
                    }

                    // Read any other XML stuff
                    while (!xmlReader.IsStartElement("Strings") && !xmlReader.IsStartElement("ProjectsFolder") &&
                        !xmlReader.EOF)
                    {
                        // Unknown elements are skipped whole, content included. Other nodes, such
                        // as end tags and the root's end tag, are stepped over one at a time until
                        // EOF.
                        if (xmlReader.IsStartElement())
                        {
                            xmlReader.Skip();
                        }
                        else
                        {
                            xmlReader.Read();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set by ReadStrings and read by ReadString, so it only has meaning while a Strings
        /// element is being read.
        /// </summary>
        private string currentNamespace;
        private void ReadStrings(XmlReader xmlReader, string language)
        {
            currentNamespace = null;
            // Read the namespace attribute
            if (xmlReader.AttributeCount > 0)
            {
                try
                {
                    currentNamespace = xmlReader.GetAttribute("namespace");
                }
                catch
                {
                }
            }

            // Skip 'Strings' if no namespace or if empty element
            if (xmlReader.IsEmptyElement || string.IsNullOrEmpty(currentNamespace))
            {
                // A Strings element with no namespace, or an empty one, is dropped together with
                // all its languages.
                xmlReader.Skip();
                Log.Error(string.Format("Failed to parse (Namespace missing or empty string list) {0}", PROJECT_INFORMATION_FILE));
            }
            else
            {
                xmlReader.ReadStartElement("Strings");
                // Read languages
                while (xmlReader.IsStartElement("Language"))
                {
                    // After each Language, the loop below consumes its end tag and anything else
                    // up to the next Language, Strings or ProjectsFolder tag, or EOF; the Strings
                    // end tag is consumed the same way.
                    ReadLocalizedStrings(xmlReader, language);

                    // Read any other XML stuff
                    while (!xmlReader.IsStartElement("Strings") && !xmlReader.IsStartElement("ProjectsFolder") &&
                        !xmlReader.IsStartElement("Language") && !xmlReader.EOF)
                    {
                        if (xmlReader.IsStartElement())
                        {
                            xmlReader.Skip();
                        }
                        else
                        {
                            xmlReader.Read();
                        }
                    }
                }
            }
        }

        private void ReadLocalizedStrings(XmlReader xmlReader, string language)
        {
            string currentLanguage = null;
            // Read the language attribute
            if (xmlReader.AttributeCount > 0)
            {
                try
                {
                    currentLanguage = xmlReader.GetAttribute("language");
                }
                catch
                {
                }
            }

            // Process the language element only if it is the requested language
            if (!xmlReader.IsEmptyElement && !string.IsNullOrEmpty(currentLanguage) && (currentLanguage == language))
            {
                // Only a Language whose attribute equals the requested language exactly, case
                // included, is entered; its closing tag is left for the caller's skip loop.
                xmlReader.ReadStartElement("Language");
                // Read all of our strings
                while (xmlReader.IsStartElement("String"))
                {
                    ReadString(xmlReader);
                }
            }
            else
            {
                // Other languages are skipped silently; an error is logged only when the element
                // is empty or has no language attribute.
                if (xmlReader.IsEmptyElement || string.IsNullOrEmpty(currentLanguage))
                {
                    Log.Error(string.Format("Failed to parse (Language missing or empty string list) {0}", PROJECT_INFORMATION_FILE));
                }
                // Not the language we're interested in
                xmlReader.Skip();
            }
        }

        private void ReadString(XmlReader xmlReader)
        {
            string identifier = null;
            if (xmlReader.AttributeCount > 0)
            {
                try
                {
                    identifier = xmlReader.GetAttribute("identifier");
                }
                catch
                {
                }
            }
            if (!xmlReader.IsEmptyElement && !string.IsNullOrEmpty(identifier))
            {
                // Reads the text and moves past the end tag, so the loop in ReadLocalizedStrings
                // continues at the next sibling.
                string value = xmlReader.ReadElementContentAsString();
                if (!string.IsNullOrEmpty(value))
                {
                    // For example, namespace Demo and identifier Folder1 give the key
                    // Demo:Folder1, and a folder whose DisplayName is Demo:Folder1 later gets this
                    // value.
                    identifier = currentNamespace + ":" + identifier;
                    // Add throws on a repeated key, which aborts the whole parse in
                    // ReadProjectInformation.
                    _locatedFolderNames.Add(identifier, value);
                }
                else
                {
                    Log.Error(string.Format("Failed to parse (Empty string) {0}", PROJECT_INFORMATION_FILE));
                }
            }
            else
            {
                xmlReader.Skip();
                Log.Error(string.Format("Failed to parse (Identifier missing or empty string) {0}", PROJECT_INFORMATION_FILE));
            }
        }

        private void ReadProjectFolder(XmlReader xmlReader)
        {
            string projectFolderDisplayName = null;
            string projectFolderDirectory = null;
            // The attributes are read before ReadStartElement moves the reader off the element.
            if (xmlReader.AttributeCount > 0)
            {
                try
                {
                    projectFolderDisplayName = xmlReader.GetAttribute("DisplayName");
                }
                catch
                {
                }
                try
                {
                    projectFolderDirectory = xmlReader.GetAttribute("Directory");
                }
                catch
                {
                }
            }

            // For a self-closing ProjectsFolder this consumes the whole element; the children of a
            // non-empty one are left for the caller's skip loop.
            xmlReader.ReadStartElement("ProjectsFolder");

            // The directory is resolved before validation; a directory that cannot be resolved or
            // does not exist becomes null, and the folder is then dropped.
            projectFolderDirectory = CheckDirectory(projectFolderDirectory);

            if (!string.IsNullOrEmpty(projectFolderDisplayName) && !string.IsNullOrEmpty(projectFolderDirectory))
            {
                ProjectsFolder currentProjectFolder = new ProjectsFolder();
                currentProjectFolder.projectsFolderName = projectFolderDisplayName;
                currentProjectFolder.projectsFolder = projectFolderDirectory;
                _projectFoldersList.Add(currentProjectFolder);
            }
            else
            {
                Log.Error(string.Format("Failed to parse (DisplayName and/or Directory missing) {0}", PROJECT_INFORMATION_FILE));
                xmlReader.Skip();
            }
        }

        private string CheckDirectory(string directory)
        {
            // Value is possibly relative
            string absoluteDirectory = null;
            // Null input returns null, with no logging.
            if (directory != null)
            {
                // A path that is not rooted (no drive letter or root) is treated as relative
                // to the folder of the information file.
                if (!Path.IsPathRooted(directory))
                {
                    // Relative path
                    absoluteDirectory = _projectInformationRootDirectory + Path.DirectorySeparatorChar + directory;
                }
                else
                {
                    absoluteDirectory = directory;
                }
                // Normalize
                absoluteDirectory = Path.GetFullPath(absoluteDirectory);

                // GetFullPath collapses dot segments. For example, root C:\Data with
                // Projects\..\Samples gives C:\Data\Samples, which must then exist.
                if (absoluteDirectory != null && !Directory.Exists(absoluteDirectory))
                {
                    Log.Error(string.Format("ProjectInformation {0} references directory {1} which was not found.", PROJECT_INFORMATION_FILE, absoluteDirectory));
                    // A missing directory yields null, which the caller treats as an absent
                    // Directory attribute.
                    absoluteDirectory = null;
                }
            }
            return absoluteDirectory;
        }

        private void ReplaceIdentifiers()
        {
            // With no localized strings at all, display names are kept as written and nothing is
            // logged.
            if (_locatedFolderNames.Count > 0)
            {
                foreach (ProjectsFolder current in _projectFoldersList)
                {
                    if (current != null)
                    {
                        string value = null;
                        // An unmatched name is kept unchanged and only logged.
                        if (_locatedFolderNames.TryGetValue(current.projectsFolderName, out value))
                        {
                            current.projectsFolderName = value;
                        }
                        else
                        {
                            Log.Error(string.Format("Failed to parse (Undefined identifier) {0}", PROJECT_INFORMATION_FILE));
                        }
                    }
                }
            }
        }
    }
}
