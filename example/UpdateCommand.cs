using System;
using System.IO;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.StandIn;

namespace Example
{
    /// <summary>
    /// update PROJECT DEVICE: updates the device to the newest description of the catalogue, as the
    /// host does; the IUpdateDeviceParametersFactory plug-ins take part. Prints the parameters
    /// before and after.
    /// </summary>
    public static class UpdateCommand
    {
        public static int Run(string[] args, TextWriter output)
        {
            if (args.Length != 2)
            {
                output.WriteLine("usage: update PROJECT DEVICE");
                return 2;
            }
            IProject project = SystemInstances.Engine.Projects.OpenProject(args[0], null);
            try
            {
                Guid guid = ProjectPrinter.Find(project, args[1]);
                var device = (Device)SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, guid).Object;
                Device newest = Services.DeviceRepository.CreateDevice(device.DeviceIdentification.Id);
                output.WriteLine("Before:");
                ProjectPrinter.PrintDevice(output, project, guid);
                Services.DeviceManager.UpdateDevice(project.Handle, guid, newest);
                output.WriteLine("After:");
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
