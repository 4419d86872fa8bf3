/*
 * Tests the machine configuration's rules with small in-test collaborators. A grid that blocks
 * rectangles drives AStarStrategy's routing: a reachable end gives a path around the device, and
 * an end it cannot reach before the timeout gives a straight two-point line. The AS-Interface
 * address conversion is checked on plain strings. A device parameter is set through the editor
 * control that the devices service returns for the controller of a copied sample project, then
 * read back from the object manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.DeviceObject;
using GardeNor.Frame.Plugin.Classic;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Util;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.Configuration.Routing;
using Xunit;

namespace Tests.Part004
{
    /// <summary>The rules the machine configuration rests on: routing around devices, bus addresses, and device parameters.</summary>
    public class MachineConfigurationTests
    {
        /// <summary>The canvas's hit test as the routing grid answers it: devices are rectangles a line may not cross.</summary>
        private class Devices : IGrid
        {
            /// <summary>
            /// Rectangles that count as devices; each test fills it before routing starts.
            /// </summary>
            public readonly List<Rect> Blocked = new List<Rect>();

            public bool IsWalkablePoint(Point centerPoint, Point possibleNeighbour, Point startPoint, Point endPoint, int hitTestsPerStep)
            {
                // A neighbour is walkable unless it lies inside any blocked rectangle; the other
                // arguments, the hit-test count among them, play no part here.
                return !Blocked.Any(r => r.Contains(possibleNeighbour));
            }

            public void Clear()
            {
            }
        }

        /// <summary>
        /// Samples each segment of the path in steps of 0.05 of its length and reports whether any
        /// sample lies inside the device, so a crossing shorter than one step can pass unseen.
        /// </summary>
        private static bool Crosses(IList<Point> path, Rect device)
        {
            for (int i = 1; i < path.Count; i++)
                for (double t = 0; t <= 1; t += 0.05)
                    if (device.Contains(new Point(path[i - 1].X + t * (path[i].X - path[i - 1].X), path[i - 1].Y + t * (path[i].Y - path[i - 1].Y))))
                        return true;
            return false;
        }

        [Fact]
        public void ConnectionLineIsRoutedAroundADeviceBetweenItsPorts()
        {
            var devices = new Devices();
            // The block spans x 80 to 120 and y 0 to 100, so it lies across the straight line y =
            // 40 between the two ports.
            var device = new Rect(80, 0, 40, 100);
            devices.Blocked.Add(device);

            IList<Point> path = new AStarStrategy(devices, 20, 3, TimeSpan.FromSeconds(10)).GetPathPoints(new Point(0, 40), new Point(200, 40));

            Assert.Equal(new Point(0, 40), path.First());
            Assert.Equal(new Point(200, 40), path.Last());
            // More than two points means the route bends instead of running straight through the
            // block.
            Assert.True(path.Count > 2);
            Assert.False(Crosses(path, device));
        }

        [Fact]
        public void UnreachablePortGetsAStraightLineWhenTheRoutingTimesOut()
        {
            var devices = new Devices();
            // This block spans x 160 to 360 and y 0 to 200, so it covers the end point (200, 40)
            // itself and no walkable path can reach it.
            devices.Blocked.Add(new Rect(160, 0, 200, 200));

            IList<Point> path = new AStarStrategy(devices, 20, 3, TimeSpan.FromMilliseconds(300)).GetPathPoints(new Point(0, 40), new Point(200, 40));

            Assert.Equal(new[] { new Point(0, 40), new Point(200, 40) }, path);
        }

        [Fact]
        public void AsInterfaceSlaveAddressesConvertBetweenTheBusAndTheProject()
        {
            // Per these cases B addresses sit 32 above A ones: 37 - 32 = 5 gives 5B, and 5 stays
            // 5A; the way back trims spaces and accepts a lower-case letter.
            Assert.Equal("5A", ASIAddressConversion.ConvertToASIAddressFormat("5"));
            Assert.Equal("5B", ASIAddressConversion.ConvertToASIAddressFormat("37"));
            Assert.Equal("37", ASIAddressConversion.ConvertFromASIAddressFormat(" 5b "));
            Assert.Equal("5", ASIAddressConversion.ConvertFromASIAddressFormat("5A"));
            // A letter placed before the number is not read as an address and gives "0".
            Assert.Equal("0", ASIAddressConversion.ConvertFromASIAddressFormat("B5"));
        }

        [Fact]
        public void DeviceParameterIsWrittenOnThePageTheDevicesServiceOpensForTheDevice()
        {
            // As the device parameter screen (PLCParameterControl, WPF) asks Runner's devices service for the device's editor and hosts it.
            var projects = new ProjectService(new SystemEngine(), new LengthyOperationModel(), new SpecialPaths(new PathSettings()));
            var devices = new DevicesService(projects, new LengthyOperationModel());
            string sample = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the output folder until it reaches a folder holding
            // example/editors.project.xml.
            while (!File.Exists(Path.Combine(sample, "example", "editors.project.xml")))
                sample = Path.GetDirectoryName(sample);
            // Works on a copy so the parameter write leaves the sample file unchanged.
            string copy = Path.Combine(FrameRoot.TempFolder(), "editors.project.xml");
            File.Copy(Path.Combine(sample, "example", "editors.project.xml"), copy);
            var project = projects.OpenAsPrimaryProject(new FileInfo(copy));
            // Single() fails the test unless the sample holds exactly one Controller object.
            Guid controller = SystemInstances.ObjectMgr.GetAllObjects(project.Handle, "Controller").Single();

            // The editor is placed in a shown form so that its controls exist before the combo box
            // is changed; disposing the form closes it.
            using (var window = new Form())
            {
                UserControl editor = devices.GetDeviceEditorUserControl(project.Handle, controller);
                window.Controls.Add(editor);
                window.Show();
                Part003.EditorHost.Find<ComboBox>(editor, "comboBoxRunStop").SelectedValue = "1";
            }

            var device = (IDeviceObject)SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, controller).Object;
            Assert.Equal("1", device.DeviceParameterSet.GetParameter(1000).Value);
            // An empty object guid gets no editor.
            Assert.Null(devices.GetDeviceEditorUserControl(project.Handle, Guid.Empty));
        }
    }
}
