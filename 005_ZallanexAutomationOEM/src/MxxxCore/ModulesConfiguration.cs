// Part of the maker's library Zallanex.Automation.OEM.MxxxCore.
using System;
using System.Xml;
using _3S.CoDeSys.DeviceObject;

namespace Zallanex.Automation.OEM.MxxxCore
{
    /// <summary>
    /// Reads the editor tag of the device descriptions: a custom item "ZallanexEditor" of the
    /// device (controller editor) or of a connector (module editor), whose XML text is the
    /// TypeGuid of the rule plug-in of the parameters, e.g.
    /// &lt;ZallanexEditor&gt;{87811D12-A31D-4a26-9B19-9288DF089D27}&lt;/ZallanexEditor&gt;.
    /// </summary>
    public class ModulesConfiguration
    {
        public const string EditorTag = "ZallanexEditor";

        public bool HasZallanexEditorTag(IDeviceObject deviceObject)
        {
            return FindTag(deviceObject.CustomItems) != null;
        }

        public bool HasZallanexEditorTag(IDeviceObject deviceObject, IConnector connector)
        {
            return FindTag(connector.CustomItems) != null;
        }

        /// <summary>The rule plug-in named by the device's tag; Guid.Empty when the tag names none.</summary>
        public Guid GetModelGuid(IDeviceObject deviceObject)
        {
            return ReadGuid(FindTag(deviceObject.CustomItems));
        }

        /// <summary>The rule plug-in named by the connector's tag; Guid.Empty when the tag names none.</summary>
        public Guid GetModelGuid(IDeviceObject deviceObject, IConnector connector)
        {
            return ReadGuid(FindTag(connector.CustomItems));
        }

        private static ICustomItem FindTag(ICustomItemList items)
        {
            if (items != null)
            {
                foreach (ICustomItem item in items)
                {
                    if (item.Name == EditorTag)
                        return item;
                }
            }
            return null;
        }

        private static Guid ReadGuid(ICustomItem tag)
        {
            if (tag == null || string.IsNullOrEmpty(tag.Data))
                return Guid.Empty;
            XmlDocument data = new XmlDocument();
            data.LoadXml(tag.Data);
            Guid guid;
            return Guid.TryParse(data.DocumentElement.InnerText.Trim(), out guid) ? guid : Guid.Empty;
        }
    }
}
