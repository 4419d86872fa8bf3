// Stand-in for the host's API: the driver settings of a device (I/O update, stop behaviour, bus cycle task).
using System;

namespace _3S.CoDeSys.DeviceObject
{
    public enum StopResetBehaviour
    {
        Normal,
        KeepBusRunning,
        UserProgram
    }

    public interface IDriverInfo
    {
    }

    public interface IDriverInfo2 : IDriverInfo
    {
        bool CanSetIoApplication { get; }
        Guid IoApplication { get; set; }
    }

    public interface IDriverInfo4 : IDriverInfo2
    {
        bool UpdateIOsInStop { get; set; }
        StopResetBehaviour StopResetBehaviourSetting { get; set; }
        string StopResetBehaviourUserProgram { get; set; }
    }

    public interface IDriverInfo5 : IDriverInfo4
    {
        Guid BusCycleTaskGuid { get; set; }
        string BusCycleTask { get; set; }
    }

    public interface IDriverInfo6 : IDriverInfo5
    {
        bool PlcAlwaysMapping { get; set; }
    }

    public interface IDriverInfo7 : IDriverInfo6
    {
        bool CreateForceVariables { get; set; }
    }
}
