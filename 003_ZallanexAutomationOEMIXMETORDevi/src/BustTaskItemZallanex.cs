using System;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditor
{
    class BustTaskItemZallanex : IComparable
    {
        private Guid _ObjectGuid;
        private string _stName;

        internal BustTaskItemZallanex(Guid ObjectGuid, string stName)
        {
            _stName = stName;
            _ObjectGuid = ObjectGuid;
        }

        public int CompareTo(object obj)
        {
            // The placeholder entry compares equal to everything so sorting doesn't move it.
            if (_stName == "<unspecified>" || obj.ToString() == "<unspecified>")
                return 0;
            else
                return _stName.CompareTo(obj.ToString());
        }

        public override string ToString()
        {
            return _stName;
        }		

        internal Guid ObjectGuid { get { return _ObjectGuid; } }
    }
}
