// Stand-in for the host's API: the driver settings of a device, kept with the device.
using System;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.StandIn
{
    public class DriverInfo : IDriverInfo7
    {
        public bool CanSetIoApplication { get; set; }
        public Guid IoApplication { get; set; }
        public bool UpdateIOsInStop { get; set; }
        public StopResetBehaviour StopResetBehaviourSetting { get; set; }
        public string StopResetBehaviourUserProgram { get; set; }
        public Guid BusCycleTaskGuid { get; set; }
        public string BusCycleTask { get; set; }
        public bool PlcAlwaysMapping { get; set; }
        public bool CreateForceVariables { get; set; }
    }
}
