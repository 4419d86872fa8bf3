// Part of the maker's library Zallanex.Automation.OEM.IOSummary,
// used by the expert I/O and I/O use checks of part 001.
using System.Collections.Generic;

namespace Zallanex.Automation.OEM.IOSummary
{
    /// <summary>The devices that use one I/O entry (a terminal of the expert I/O), one item per use.</summary>
    public class ListOfEntryUsage
    {
        private readonly List<string> _devices = new List<string>();

        public void Add(string deviceName)
        {
            _devices.Add(deviceName);
        }

        /// <summary>Adds the uses of another list.</summary>
        public void Add(ListOfEntryUsage other)
        {
            _devices.AddRange(other._devices);
        }

        public int Count
        {
            get { return _devices.Count; }
        }

        /// <summary>More than one use: the entry is claimed twice.</summary>
        public bool IsOverloaded
        {
            get { return _devices.Count > 1; }
        }

        /// <summary>The using devices' names, comma separated.</summary>
        public string ListOfDevice
        {
            get { return string.Join(", ", _devices); }
        }

        public override string ToString()
        {
            return ListOfDevice;
        }
    }
}
