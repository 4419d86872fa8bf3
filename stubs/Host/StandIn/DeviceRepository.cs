// Stand-in for the host's API: the installed device descriptions; the stand-in fills it from the
// <Catalogue> of the project files it opens.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.StandIn
{
    public class DeviceRepository : IDeviceRepository
    {
        private readonly List<XElement> _descriptions = new List<XElement>();

        /// <summary>Stand-in's own: installs a description (a &lt;Device&gt; element of the project format).</summary>
        public void Install(XElement description)
        {
            Device device = ProjectFileReader.ReadDevice(description);
            _descriptions.RemoveAll(d => SameVersion(ProjectFileReader.ReadDevice(d).DeviceIdentification, device.DeviceIdentification));
            _descriptions.Add(new XElement(description));
        }

        public IDeviceDescription GetDevice(IDeviceIdentification identification)
        {
            return CreateDevice(identification);
        }

        /// <summary>Stand-in's own: a new device made from the description (the newest version when Version is null), or null.</summary>
        public Device CreateDevice(IDeviceIdentification identification)
        {
            return _descriptions.Select(ProjectFileReader.ReadDevice)
                .Where(d => d.DeviceIdentification.Type == identification.Type
                    && string.Equals(d.DeviceIdentification.Id, identification.Id, StringComparison.OrdinalIgnoreCase)
                    && (identification.Version == null || d.DeviceIdentification.Version == identification.Version))
                .OrderByDescending(d => ParseVersion(d.DeviceIdentification.Version))
                .FirstOrDefault();
        }

        /// <summary>Stand-in's own: a new device from the newest description with this id.</summary>
        public Device CreateDevice(string id)
        {
            return _descriptions.Select(ProjectFileReader.ReadDevice)
                .Where(d => string.Equals(d.DeviceIdentification.Id, id, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(d => ParseVersion(d.DeviceIdentification.Version))
                .FirstOrDefault();
        }

        /// <summary>Vendor names by vendor id.</summary>
        public Dictionary<int, string> Vendors { get; } = new Dictionary<int, string>();

        /// <summary>Device families by key.</summary>
        public Dictionary<string, DeviceFamily> Families { get; } = new Dictionary<string, DeviceFamily>();

        public IDeviceCollection GetAllDevices()
        {
            return new DeviceCollection(_descriptions.Select(ProjectFileReader.ReadDevice).ToList());
        }

        public IDeviceFamily GetDeviceFamily(string stFamilyKey)
        {
            DeviceFamily family;
            return stFamilyKey != null && Families.TryGetValue(stFamilyKey, out family) ? family : null;
        }

        public IVendorDescription GetVendorDescription(int nVendorId)
        {
            string name;
            return Vendors.TryGetValue(nVendorId, out name) ? new VendorDescription(name) : null;
        }

        /// <summary>The description's child element of this name, as an XmlNode; null when it has none.</summary>
        public System.Xml.XmlNode GetXmlGlobalNode(IDeviceIdentification identification, string stName)
        {
            XElement description = _descriptions.FirstOrDefault(d => SameVersion(ProjectFileReader.ReadDevice(d).DeviceIdentification, identification));
            XElement node = description == null ? null : description.Element(stName);
            if (node == null)
                return null;
            var document = new System.Xml.XmlDocument();
            document.LoadXml(node.ToString());
            return document.DocumentElement;
        }

        private class DeviceCollection : IDeviceCollection
        {
            private readonly List<Device> _devices;

            public DeviceCollection(List<Device> devices)
            {
                _devices = devices;
            }

            public string[] Vendors
            {
                get { return _devices.Select(d => d.DeviceInfo.Vendor).Where(v => v != null).Distinct().ToArray(); }
            }

            public System.Collections.IEnumerator GetEnumerator()
            {
                return _devices.GetEnumerator();
            }
        }

        private class VendorDescription : IVendorDescription, IVendorInfo
        {
            public VendorDescription(string name)
            {
                Name = name;
            }

            public string Name { get; private set; }

            public IVendorInfo VendorInfo
            {
                get { return this; }
            }
        }

        internal IEnumerable<XElement> Descriptions
        {
            get { return _descriptions; }
        }

        private static bool SameVersion(IDeviceIdentification a, IDeviceIdentification b)
        {
            return a.Type == b.Type && string.Equals(a.Id, b.Id, StringComparison.OrdinalIgnoreCase) && a.Version == b.Version;
        }

        private static Version ParseVersion(string text)
        {
            Version version;
            return Version.TryParse(text, out version) ? version : new Version(0, 0);
        }
    }
}
