/*
 * Wraps a host application metadata object. The name, GUID and child GUIDs are read live from that
 * object on every access. The active-application flag and the program unit list live only in this
 * wrapper and start as false and an empty collection. ToString returns the name, so lists and
 * combo boxes show it without a template.
 */
using _3S.CoDeSys.Core.Objects;
using System;
using System.Collections.ObjectModel;

namespace GardeNor.Frame.Plugin.CoDeSys
{
	public class DeviceApplication : IDeviceApplication 
	{
		private readonly IMetaObject coDeSysApplicationMetaObject;
		private bool isActiveApplication;
        private ObservableCollection<POUObject> pouObjects = new ObservableCollection<POUObject>();
 
		public DeviceApplication(IMetaObject coDeSysApplicationMetaObject)
		{
			this.coDeSysApplicationMetaObject = coDeSysApplicationMetaObject;
		}
		
		public string Name
		{
			get{ return coDeSysApplicationMetaObject.Name; }
		}
		public Guid ObjectGuid
		{ 
		    get{ return coDeSysApplicationMetaObject.ObjectGuid; }
		}
		public Guid[] ChildGuids
		{
			get{ return coDeSysApplicationMetaObject.SubObjectGuids; }
		}
		public bool IsActiveApplication
        {
		    get { return isActiveApplication; }
            set { isActiveApplication = value; }
        }
        public ObservableCollection<POUObject> PouObjects
        {
            get { return pouObjects; }
            // The setter raises no change notification, so views bound to PouObjects keep showing
            // the old collection after it is replaced.
            set { pouObjects = value; }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
