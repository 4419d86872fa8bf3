/*
 * Supplies connector editors: GetMatch scores a device and connector pair, and Create returns a
 * new ModuleEditor for it.
 */
using System;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DeviceEditor;
using Zallanex.Automation.OEM.MxxxCore;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditor
{
    [TypeGuid("{140FEE87-E6DE-477b-A8C7-A16E306901C1}")]
    public class ModuleFactory : IConnectorEditorFactory
    {
        #region IConnectorEditorFactory Members

        public IConnectorEditor Create(IDeviceObject deviceObject, IConnector connector, HideParameterDelegate paramFilter)
        {
            // Each call builds a fresh editor; the device object, connector and parameter filter
            // passed in are not used here.
            return new ModuleEditor();
        }

        public int GetMatch(IDeviceObject deviceObject, IConnector connector)
        {
            if (deviceObject == null)
            {
                throw new ArgumentNullException("deviceObject");
            }

            if (connector == null)
            {
                throw new ArgumentNullException("connector");
            }

            // Both arguments are null-checked first, so nulls never reach this call; a pair
            // without the editor tag scores -1, and any tagged pair scores 200.
            if (!ZallanexInstances.ModulesConfiguration.HasZallanexEditorTag(deviceObject, connector))
            {
                return -1;
            }

            // Not much more I can do.  Return a relatively high match value
            return 200;
        }

        #endregion
    }
}
