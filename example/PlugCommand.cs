using System;
using System.IO;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.StandIn;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;

namespace Example
{
    /// <summary>
    /// plug PROJECT PARENT DEVICE-ID: plugs a device of the catalogue under PARENT as the host does.
    /// The service plug-ins see it being plugged and may refuse it; the I/O mappers named by the
    /// description ("ioMapper" custom item of a connector) then set the module's initial mapping.
    /// </summary>
    public static class PlugCommand
    {
        public static int Run(string[] args, TextWriter output)
        {
            if (args.Length != 3)
            {
                output.WriteLine("usage: plug PROJECT PARENT DEVICE-ID");
                return 2;
            }
            ServiceLoader.Start();
            IProject project = SystemInstances.Engine.Projects.OpenProject(args[0], null);
            try
            {
                Guid parent = ProjectPrinter.Find(project, args[1]);
                Device device = Services.DeviceRepository.CreateDevice(args[2]);
                if (device == null)
                {
                    output.WriteLine("No device \"{0}\" in the catalogue.", args[2]);
                    return 1;
                }
                Guid guid;
                try
                {
                    guid = Services.DeviceManager.PlugDevice(project.Handle, parent, device, device.DeviceInfo.Name ?? args[2]);
                }
                catch (Exception refusal)
                {
                    output.WriteLine("Refused: {0}", refusal.Message);
                    return 1;
                }
                foreach (IConnector connector in device.Connectors)
                    foreach (ICustomItem item in connector.CustomItems)
                        if (item.Name == "ioMapper")
                            ((IDeviceIOMapping)ComponentManager.Singleton.CreateInstance(new Guid(item.Data)))
                                .SetInitialState(device, connector.ConnectorId);
                output.WriteLine("Plugged under {0}:", args[1]);
                ProjectPrinter.PrintDevice(output, project, guid);
                return 0;
            }
            finally
            {
                project.Close();
            }
        }
    }
}
