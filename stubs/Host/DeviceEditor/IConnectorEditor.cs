// Stand-in for the host's API: an editor of one connector of a device, created by an
// IConnectorEditorFactory; implemented by the plug-ins.
using System;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.DeviceEditor
{
    public interface IConnectorEditor : IDisposable
    {
        IConnectorEditorFrame ConnectorEditorFrame { get; set; }
        int ConnectorId { get; set; }
        HideParameterDelegate GetParameterFilter();
        bool HideGenericEditor { get; }
        IEditorPage[] Pages { get; }
        void Reload();
        void Save(bool commit);
    }

    public interface IConnectorEditorFactory
    {
        /// <summary>How well the factory's editor fits the connector; -1 when it does not.</summary>
        int GetMatch(IDeviceObject deviceObject, IConnector connector);
        IConnectorEditor Create(IDeviceObject deviceObject, IConnector connector, HideParameterDelegate paramFilter);
    }
}
