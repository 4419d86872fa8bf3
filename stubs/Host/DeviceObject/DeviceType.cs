// Stand-in for the host's API: device type numbers the plug-ins compare with; a fieldbus master
// module plugged into a slot has the type Master.
namespace _3S.CoDeSys.DeviceObject
{
    public static class DeviceType
    {
        public const int Master = 34;
    }
}
