/*
 * Loads titled help folder links from an XML file in a given directory and answers lookups by
 * title. ReadLinks clears the list, builds the directory prefix that AddLink later uses to resolve
 * relative paths, and parses the file if it exists. A missing file leaves the list empty. The link
 * list is static, so all instances share it, and each construction or ReadLinks call resets it for
 * all of them.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using GardeNor.Frame.Plugin.Logging;

namespace GardeNor.Frame.Plugin.Domain.Help
{
    public class HelpLinks
    {
        static readonly string HELP_LINKS_FILE = "HelpLinks.xml";

        static List<LinkInformation> linkList;
        /// <summary>
        /// Directory plus separator, set by ReadLinks; relative links are appended to it.
        /// </summary>
        private string directoryPrefix = null;

        public HelpLinks()
        {
            linkList = new List<LinkInformation>();
        }

        public void ReadLinks(string directory)
        {
            linkList.Clear();
            directoryPrefix = directory + System.IO.Path.DirectorySeparatorChar;
            string filePath = directoryPrefix + HELP_LINKS_FILE;

            System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);
            if (fileInfo.Exists)
            {
                System.IO.FileStream fileStream = null;
                try
                {
                    fileStream = fileInfo.OpenRead();
                    try
                    {
                        // Parse errors are logged and swallowed, and links added before the
                        // failure stay in the list. The finally block closes the stream either
                        // way.
                        ParseXmlFile(fileStream);
                    }
                    catch (Exception exc)
                    {
                        Log.Error(exc);
                        Log.Error(String.Format("Failed to parse {0}", HELP_LINKS_FILE), exc);
                    }
                }
                finally
                {
                    if (fileStream != null) fileStream.Close();
                }
            }
        }

        /// <summary>
        /// Expects a HelpLinks root; otherwise ReadStartElement throws to ReadLinks. Each HelpLink
        /// needs a Title attribute and non-empty text content, and an element that fails either
        /// check is logged and not added.
        /// </summary>
        private void ParseXmlFile(System.IO.Stream stream)
        {
            XmlTextReader reader = new System.Xml.XmlTextReader(stream);
            // Stops the reader from resolving external resources such as DTDs.
            reader.XmlResolver = null;
            reader.MoveToContent();
            bool isEmptyRoot = reader.IsEmptyElement;
            reader.ReadStartElement("HelpLinks");
            if (!isEmptyRoot)
            {
                while (reader.IsStartElement("HelpLink"))
                {
                    string title = null;
                    string link = null;
                    if (reader.AttributeCount > 0)
                    {
                        try
                        {
                            title = reader.GetAttribute("Title");
                        }
                        catch
                        {
                        }
                    }
                    if (!string.IsNullOrEmpty(title))
                    {
                        reader.ReadStartElement("HelpLink");
                        if (reader.HasValue)
                        {
                            link = reader.ReadContentAsString();
                        }

                        if (!string.IsNullOrEmpty(link))
                        {
                            AddLink(title, link);
                        }
                        else
                        {
                            Log.Error(String.Format("Failed to parse (Link missing) {0}", HELP_LINKS_FILE));
                        }
                    }
                    else
                    {
                        Log.Error(String.Format("Failed to parse (Title missing) {0}", HELP_LINKS_FILE));
                        // Skips the whole untitled element so parsing resumes after it.
                        reader.Skip();
                    }

                    // Moves past end tags and whitespace to the next HelpLink start, or to the end
                    // of the input.
                    while (!reader.IsStartElement("HelpLink") && !reader.EOF)
                    {
                        reader.Read();
                    }
                }
            }
        }

        /// <summary>
        /// Text that is not a rooted path is treated as relative to the help file's directory. The
        /// link is kept only if the resolved folder exists.
        /// </summary>
        private void AddLink(string title, string relativeDirectory)
        {
            string path;

            if (!System.IO.Path.IsPathRooted(relativeDirectory))
            {
                path = this.directoryPrefix + relativeDirectory;
            }
            else
            {
                path = relativeDirectory;
            }

            // Normalises the joined path. Example: prefix "help/" plus "../docs" gives
            // "help/../docs", which resolves to the docs folder under the current directory.
            string newPath = System.IO.Path.GetFullPath(path);
            if (newPath != null && System.IO.Directory.Exists(newPath))
            {
                LinkInformation linkInfo = new LinkInformation();
                linkInfo.Title = title;
                linkInfo.Path = newPath;

                linkList.Add(linkInfo);
            }
        }

        /// <summary>
        /// Linear search with an exact, case-sensitive title comparison; the first match wins, and
        /// null means no match.
        /// </summary>
        public string GetLink(string title)
        {
            if (linkList != null && linkList.Count > 0)
            {
                foreach (LinkInformation link in linkList)
                {
                    if (link.Title == title)
                    {
                        return link.Path;
                    }   
                }
            }
            return null;
        }
    }
}
