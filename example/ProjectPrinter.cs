/*
 * Resolves an object name to its GUID and prints a device: a header line with its name, catalogue
 * name, id and version, then each connector, its host parameters and their sub-elements, indented
 * one level deeper each.
 */
using System;
using System.IO;
using System.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;

namespace Example
{
    /// <summary>Finds objects of an open project by name and prints devices with their connector parameters.</summary>
    public static class ProjectPrinter
    {
        public static Guid Find(IProject project, string name)
        {
            Guid[] found = SystemInstances.ObjectMgr.GetAllObjects(project.Handle, name);
            // With several matches the first GUID returned is used; with none an ArgumentException
            // names the project path.
            if (found.Length == 0)
                throw new ArgumentException("No object named \"" + name + "\" in " + project.Path);
            return found[0];
        }

        public static void PrintDevice(TextWriter output, IProject project, Guid deviceGuid)
        {
            IMetaObject meta = SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, deviceGuid);
            // The cast throws if the GUID names an object that is not a device.
            var device = (IDeviceObject)meta.Object;
            output.WriteLine("{0} ({1} {2} version {3})", meta.Name, device.DeviceInfo.Name, device.DeviceIdentification.Id, device.DeviceIdentification.Version);
            foreach (IConnector connector in device.Connectors)
            {
                output.WriteLine("  connector {0} {1} ({2})", connector.ConnectorId, connector.Interface, connector.ConnectorRole);
                foreach (IParameter parameter in connector.HostParameterSet.Cast<IParameter>())
                {
                    // Ids print as eight hex digits, so id 5 becomes 0x00000005, and the columns
                    // are padded to fixed widths.
                    output.WriteLine("    {0,-10} {1,-28} {2,-10} = {3}", "0x" + parameter.Id.ToString("X8"), parameter.VisibleName, parameter.BaseType, parameter.Value);
                    foreach (IDataElement element in parameter.SubElements)
                        output.WriteLine("      .{0,-8} {1}", element.Identifier, element.VisibleName);
                }
            }
        }
    }
}
