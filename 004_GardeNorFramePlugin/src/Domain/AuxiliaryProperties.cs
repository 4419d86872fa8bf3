/*
 * Stores string values by key for a project as XML kept in an auxiliary file selected by
 * auxiliaryKey. Put and Get both reload the whole document through ResurrectXml and find the first
 * element carrying a matching key attribute; Put then replaces or appends the value and writes the
 * whole document back through SaveXml. Nothing is cached between calls, so each call sees what the
 * auxiliary file holds at that moment.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using GardeNor.Frame.Plugin.CoDeSys;

namespace GardeNor.Frame.Plugin.Domain
{
    public class AuxiliaryProperties : IProperties
    {
        /// <summary>
        /// The stored layout is a Properties root with Property children whose key attribute names
        /// the entry and whose text is the value, e.g. &lt;Properties&gt;&lt;Property
        /// key="Color"&gt;red&lt;/Property&gt;&lt;/Properties&gt;.
        /// </summary>
        private const string rootNodeName = "Properties";
        private const string keyAttributeName = "key";
        private const string propertyElementName = "Property";

        private readonly IAuxiliaryFileHandling auxiliaryFileHandling;
        private readonly string auxiliaryKey;

        public AuxiliaryProperties(IAuxiliaryFileHandling auxiliaryFileHandling, string auxiliaryKey)
        {
            this.auxiliaryFileHandling = auxiliaryFileHandling;
            this.auxiliaryKey = auxiliaryKey;
        }

        public void Put(IProject project, string key, string value)
        {
            XElement xml = ResurrectXml(project);

            XElement property = TryGetProperty(xml, key);

            // An existing entry has its text replaced; otherwise a new Property element is
            // appended, so putting "red" and then "blue" for "Color" leaves one element holding
            // "blue".
            if (property != null)
            {
                property.Value = value;
            }
            else
            {
                xml.Add(new XElement(propertyElementName,
                                     new XAttribute(keyAttributeName, key),
                                     value));
            }

            SaveXml(project, xml);
        }

        private void SaveXml(IProject project, XElement data)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            using (StreamWriter streamWriter = new StreamWriter(memoryStream))
            {
                // The document is first written as text into the memory stream, which is then
                // handed to the auxiliary file handling under the project and key.
                data.Save(streamWriter);
                auxiliaryFileHandling.Save(project, auxiliaryKey, memoryStream, true); 
            }
        }

        public string Get(IProject project, string key)
        {
            XElement xml = ResurrectXml(project);

            XElement property = TryGetProperty(xml, key);

            // A missing key yields an empty string, the same as a key stored with an empty value.
            return property != null ? property.Value : string.Empty;
        }

        private static XElement TryGetProperty(XContainer xml, string key)
        {
            // Searches all descendants, not only direct Property children, and returns the first
            // in document order whose key attribute equals key exactly, with a case-sensitive
            // ordinal comparison.
            return xml.Descendants().ToList().FirstOrDefault(element =>
                                                      {
                                                          XAttribute xAttribute = element.Attribute(keyAttributeName);
                                                          if (xAttribute != null && xAttribute.Value == key)
                                                          {
                                                              return true;
                                                          }
                                                          else return false;
                                                      });
        }

        private XElement ResurrectXml(IProject project)
        {
            using (Stream stream = auxiliaryFileHandling.Load(project, auxiliaryKey))
            {
                // An empty auxiliary file gives a fresh Properties root, so the first Put creates
                // the document.
                if (stream.Length == 0)
                {
                    return new XElement(rootNodeName);
                }

                // DTDs are skipped and no resolver is set, so DTD references and external entities
                // are not fetched; whitespace-only text is dropped while reading.
                using (StreamReader streamReader = new StreamReader(stream))
                using (XmlReader xmlReader = XmlReader.Create(streamReader, new XmlReaderSettings
                                                                                {
                                                                                    DtdProcessing = DtdProcessing.Ignore,
                                                                                    XmlResolver = null,
                                                                                    IgnoreWhitespace = true
                                                                                }))
                {
                    return XElement.Load(xmlReader);
                }
            }
        }
    }
}
