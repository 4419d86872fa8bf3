/*
 * Loads a mapping from project file names to existing detail information files, read from an XML
 * file in a given directory, and looks up entries by project name. ReadMapping sets the directory
 * prefix and clears old entries before parsing, and ParseXmlFile builds every detail path from
 * that prefix. Calling ParseXmlFile on its own adds to whatever entries are already there and uses
 * the last prefix set.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;

namespace GardeNor.Frame.Plugin.Domain.OpenOrCreateProject
{
    public class ProjectDetailInformation
    {
        /// <summary>
        /// This is the file name looked for inside the directory passed to ReadMapping.
        /// </summary>
        public static string PROJECT_DETAIL_MAPPING_FILE = "Project2PdfMapping.xml";
        
        private readonly Dictionary<string, FileInfo> projectDetailInformationMapping;
        private string directoryPrefix;
        
        public ProjectDetailInformation()
        {
            projectDetailInformationMapping = new Dictionary<string, FileInfo>();
        }

        public Dictionary<string, FileInfo> GetMapping()
        {
            return projectDetailInformationMapping;
        }

        /// <summary>
        /// Adds a trailing separator only when one is missing, so "help" and "help\" both become
        /// "help\" on Windows.
        /// </summary>
        public void SetDirectory(string directory)
        {
            directoryPrefix = directory;
            if (!directory.EndsWith("" + Path.DirectorySeparatorChar))
                directoryPrefix += Path.DirectorySeparatorChar;
        }

        public void ReadMapping(string directory)
        {
            SetDirectory(directory);
            // Clearing first means a second read replaces the earlier entries rather than merging
            // with them.
            projectDetailInformationMapping.Clear();
            string mappingFile = directoryPrefix + PROJECT_DETAIL_MAPPING_FILE;
            FileInfo fileInfo = new FileInfo(mappingFile);
            // If the mapping file is missing, the mapping stays empty and nothing is logged.
            if (fileInfo.Exists)
            {
                FileStream stream = null;
                try
                {
                    stream = fileInfo.OpenRead();
                    // Parse errors are logged and not rethrown. Entries added before the failure
                    // stay in the mapping.
                    try
                    {
                        ParseXmlFile(stream);
                    }
                    catch(Exception ex)
                    {
                        Plugin.Logging.Log.Error(ex);
                        Plugin.Logging.Log.Error(string.Format("Failed to parse {0}", PROJECT_DETAIL_MAPPING_FILE), ex);
                    }
                    
                }
                finally
                {
                    if (stream != null)
                        stream.Close();
                }
            }
            
        }

        public void ParseXmlFile(Stream stream)
        {
            // DTDs are prohibited and no resolver is set, so the reader never fetches external
            // resources.
            XmlReader xmlReader = new XmlTextReader(stream) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            // The expected shape is a ProjectDetailInformations root holding
            // ProjectDetailInformation elements. Each one has ProjectFile followed by
            // DetailInformationFile, and ReadElementString enforces that order.
            xmlReader.MoveToContent();
            bool isEmptyRoot = xmlReader.IsEmptyElement;
            xmlReader.ReadStartElement("ProjectDetailInformations");

            if (!isEmptyRoot)
            {
                while (xmlReader.IsStartElement("ProjectDetailInformation"))
                {
                    xmlReader.ReadStartElement("ProjectDetailInformation");
                    string projectInfoFile = xmlReader.ReadElementString("ProjectFile");
                    string detailInfoFile = xmlReader.ReadElementString("DetailInformationFile");
                    xmlReader.ReadEndElement();
                    // An entry is skipped when its detail name is empty or its file does not
                    // exist. A repeated ProjectFile makes Add throw, which ends the parse.
                    if (!string.IsNullOrEmpty(detailInfoFile))
                    {
                        FileInfo detailInfoFileInfo = new FileInfo(directoryPrefix + detailInfoFile);
                        if (detailInfoFileInfo.Exists)
                        {
                            projectDetailInformationMapping.Add(projectInfoFile, detailInfoFileInfo);
                        }
                    }
                }
            }

            if (!isEmptyRoot)
                xmlReader.ReadEndElement();
            
        }

        /// <summary>
        /// Returns null when the project has no entry. Keys are matched with the dictionary's
        /// default case-sensitive comparison.
        /// </summary>
        public FileInfo GetDetailInformation(string project)
        {
            FileInfo info;
            if (projectDetailInformationMapping.TryGetValue(project, out info))
            {
                return info;
            }

            return null;
        }


    }
}
