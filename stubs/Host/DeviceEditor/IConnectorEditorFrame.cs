// Stand-in for the host's API: the frame of a connector editor, through which rules read and write the connector.
namespace _3S.CoDeSys.DeviceEditor
{
    public interface IConnectorEditorFrame
    {
        _3S.CoDeSys.DeviceObject.IConnector GetConnector(int connectorId);

        /// <summary>forWrite: the connector is changed by the caller.</summary>
        _3S.CoDeSys.DeviceObject.IConnector GetConnector(int connectorId, bool forWrite);

        /// <summary>A parameter of the device changed outside the editor's pages.</summary>
        event System.EventHandler<ParameterChangedEventArgs> ParameterChanged;
    }
}
