using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.MxxxCore;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditor
{
    /// <summary>
    /// Class deriving from the interface IDeviceEditorFactory (Mandatory for a specific device editor) 
    /// required for creating the specific device editor (generic window for device) 
    /// </summary>
    [TypeGuid("{CB695197-F825-4132-9040-990763DD0021}")]
    public class ControllerFactory : IDeviceEditorFactory
    {

        #region IDeviceEditorFactory Members

            public IDeviceEditor Create(IDeviceObject deviceObject, HideParameterDelegate paramFilter)
            {
                return new ControllerEditor();
            }
            public int GetMatch(IDeviceObject deviceObject)
            {
                // deviceObject must not be null
                if (deviceObject == null) {
                    throw new System.ArgumentNullException("deviceObject");
                }

                // exclude slave known only by its profibus out (do it better with idenication, 
                // but for M340/P, the configured zallanex moule may be considered as slave ...)
                // no editor for domain configurator and profibus configurator:
                if (deviceObject.DeviceIdentification is IModuleIdentification || !ZallanexInstances.ModulesConfiguration.HasZallanexEditorTag(deviceObject))
                    return -1;

                // we apply main zallanex editor !
                return 200;
            }

        #endregion

    }
}
