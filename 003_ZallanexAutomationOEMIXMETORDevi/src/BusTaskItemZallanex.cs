/*
 * Pairs a Guid with a name, so items display and sort by the name while callers still read the
 * Guid.
 */
using System;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditor
{
    class BusTaskItemZallanex : IComparable
    {
        private Guid _ObjectGuid;
        private string _stName;

        internal BusTaskItemZallanex(Guid ObjectGuid, string stName)
        {
            _stName = stName;
            _ObjectGuid = ObjectGuid;
        }

        public int CompareTo(object obj)
        {
            // Order comes from the names alone, and obj must be a BusTaskItemZallanex or the cast
            // throws.
            return _stName.CompareTo(((BusTaskItemZallanex)obj)._stName);
        }

        public override string ToString()
        {
            return _stName;
        }		

        internal Guid ObjectGuid { get { return _ObjectGuid; } }
    }
}
