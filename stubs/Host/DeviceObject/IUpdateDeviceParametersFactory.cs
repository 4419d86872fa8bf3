// Stand-in for the host's API: plug-ins asked while a device is updated to a new description version.
namespace _3S.CoDeSys.DeviceObject
{
    public interface IUpdateDeviceParametersFactory
    {
        /// <summary>True when this factory takes part in updating this connector.</summary>
        bool GetMatch(IDeviceObject deviceObject, IConnector connector);

        /// <summary>Called before the parameters of the connector are updated.</summary>
        void StartUpdateParameters(IDeviceObject deviceObject, IConnector connector);

        /// <summary>True to add a parameter that the new description has and the old settings lack.</summary>
        bool AddParameter(IParameterSet paramset, IParameter newparam);

        /// <summary>True when the factory merged the old and new parameter itself.</summary>
        bool MergeParameter(IParameterSet paramset, IParameter oldparam, IParameter newparam);

        /// <summary>Called after the parameters of the connector are updated.</summary>
        void EndUpdateParameters(IDeviceObject deviceObject, IConnector connector);
    }
}
