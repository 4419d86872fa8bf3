// Stand-in for the host's API: the host's online commands, working on the simulated controllers of
// the online manager. They act on the primary project's active application (its first application
// when none is active) and the device it runs on; a source upload with no project open takes a
// controller the user picks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using _3S.CoDeSys.ApplicationObject;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Online;

namespace _3S.CoDeSys.StandIn.Commands
{
    internal static class ActiveApplication
    {
        public static Guid Guid
        {
            get
            {
                Project project = Primary.Required;
                if (project.ActiveApplication != Guid.Empty)
                    return project.ActiveApplication;
                Guid first = Services.ObjectManager.GetAllObjects(project.Handle)
                    .FirstOrDefault(g => Services.ObjectManager.GetObjectToRead(project.Handle, g).Object is IApplicationObject);
                if (first == Guid.Empty)
                    throw new OnlineManagerException("The project has no application.");
                return first;
            }
        }

        public static Guid Device
        {
            get { return ((IApplicationObject)Services.ObjectManager.GetObjectToRead(Primary.Required.Handle, Guid).Object).DeviceGuid; }
        }

        public static OnlineDevice OnlineDevice
        {
            get { return (OnlineDevice)Services.OnlineManager.GetOnlineDevice(Device); }
        }

        /// <summary>Builds the application (its download ids) and loads it onto the controller.</summary>
        public static void Download(Guid application)
        {
            Guid codeId = Guid.Empty, dataId = Guid.Empty;
            Services.LanguageModelManager.GetDownloadIds(application, ref codeId, ref dataId);
            Services.OnlineManager.Download(application, codeId, dataId);
        }
    }

    [TypeGuid("{d796bf41-64f2-400d-bff7-6ac496ba2ffc}")]
    public class LoginCommand : StandardCommand
    {
        public override string Name { get { return "Login"; } }

        public override void ExecuteBatch(string[] arguments)
        {
            if (!ActiveApplication.OnlineDevice.CommunicationSettingsValid)
            {
                // The host asks the user to fix the settings in the device dialog and does not log in.
                Services.Engine.MessageService.Prompt("Invalid communication parameters for the device.\r\nPlease go to the device dialog and fix the communication settings.", PromptChoice.OKCancel, PromptResult.OK);
                return;
            }
            Services.OnlineManager.Login(ActiveApplication.Guid, ActiveApplication.Device);
        }
    }

    [TypeGuid("{c7a2dcea-d175-45b1-a85b-4d589bcdbcbe}")]
    public class LoginActiveApplicationCommand : LoginCommand
    {
    }

    [TypeGuid("{ad6955d2-2713-4828-9d6c-1c0cf20abdbe}")]
    public class LogoutCommand : StandardCommand
    {
        public override string Name { get { return "Logout"; } }

        public override void ExecuteBatch(string[] arguments)
        {
            Services.OnlineManager.Logout(ActiveApplication.Guid);
        }
    }

    /// <summary>Connects to the controller of a device (argument: device guid).</summary>
    [TypeGuid("{f112e292-5944-49c0-bf7f-e67658573eb9}")]
    public class ConnectDeviceCommand : StandardCommand
    {
        public override string Name { get { return "Connect"; } }

        public override void ExecuteBatch(string[] arguments)
        {
            Services.OnlineManager.GetOnlineDevice(new Guid(arguments[0])).Connect();
        }
    }

    /// <summary>Downloads the active application; it must be logged in.</summary>
    [TypeGuid("{FFEF079B-F66E-4770-A004-6E60ABBBE425}")]
    public class DownloadCommand : StandardCommand
    {
        public override string Name { get { return "Download"; } }

        public override void ExecuteBatch(string[] arguments)
        {
            ActiveApplication.Download(ActiveApplication.Guid);
        }
    }

    /// <summary>Downloads every application of the project that is logged in.</summary>
    [TypeGuid("{fe09b175-5f71-413a-b5ed-253520184b64}")]
    public class MultipleDownloadCommand : StandardCommand
    {
        public override string Name { get { return "Multiple Download"; } }

        public override void ExecuteBatch(string[] arguments)
        {
            int handle = Primary.Required.Handle;
            foreach (Guid guid in Services.ObjectManager.GetAllObjects(handle))
                if (Services.ObjectManager.GetObjectToRead(handle, guid).Object is IApplicationObject && Services.OnlineManager.GetApplication(guid).IsLoggedIn)
                    ActiveApplication.Download(guid);
        }
    }

    [TypeGuid("{a8c25d44-4b83-4d05-8bcb-574e64eae4a1}")]
    public class StartCommand : StandardCommand
    {
        public override string Name { get { return "Start"; } }

        public override void ExecuteBatch(string[] arguments)
        {
            Services.OnlineManager.Start(ActiveApplication.Guid);
        }
    }

    [TypeGuid("{d8ee4c28-e09b-4ace-ad55-600a8a3c906f}")]
    public class StopCommand : StandardCommand
    {
        public override string Name { get { return "Stop"; } }

        public override void ExecuteBatch(string[] arguments)
        {
            Services.OnlineManager.Stop(ActiveApplication.Guid);
        }
    }

    /// <summary>Copies the project file onto the controller of the active application's device.</summary>
    [TypeGuid("{42545c70-5715-41de-b98d-cc3fec79f536}")]
    public class SourceDownloadCommand : StandardCommand
    {
        public override string Name { get { return "Source Download"; } }

        public override bool Enabled { get { return Primary.Project != null && ActiveApplication.OnlineDevice.IsConnected; } }

        public override void ExecuteBatch(string[] arguments)
        {
            Project project = Primary.Required;
            OnlineDevice device = ActiveApplication.OnlineDevice;
            using (Stream source = File.OpenRead(project.Path))
                device.CreateFileDownload(source, Path.GetFileName(project.Path)).BeginDownload(true, null, null);
            device.SourceArchive = Path.GetFileName(project.Path);
        }
    }

    /// <summary>
    /// Copies the source archive back from a controller to where the user chooses and opens it as the
    /// primary project (arguments: target path, device guid). With a project open the controller is
    /// that of the active application; with none, the user picks one of the controllers that hold an
    /// archive (the first by default).
    /// </summary>
    [TypeGuid("{5637cd44-cb3d-4f7c-ba9a-80e81482cd7b}")]
    public class SourceUploadCommand : StandardCommand
    {
        public override string Name { get { return "Source Upload"; } }

        public override string[] CreateBatchArguments()
        {
            IEnumerable<KeyValuePair<Guid, OnlineDevice>> controllers = Primary.Project != null
                ? new[] { new KeyValuePair<Guid, OnlineDevice>(ActiveApplication.Device, ActiveApplication.OnlineDevice) }
                : Services.OnlineManager.Controllers;
            KeyValuePair<Guid, OnlineDevice>[] holders = controllers.Where(controller => controller.Value.SourceArchive != null).ToArray();
            if (holders.Length == 0)
                throw new OnlineManagerException("No controller holds a source archive.");
            int chosen = Primary.Project != null ? 0 : ((IMessageService4)Services.Engine.MessageService).MultipleChoicePrompt(
                "Upload the source archive of which controller?", holders.Select(holder => holder.Value.SourceArchive).ToArray(), 0, true, null);
            if (chosen < 0)
                return null;
            using (var dialog = new SaveFileDialog { Filter = "Projects|*.project", FileName = holders[chosen].Value.SourceArchive })
            {
                string file = FileDialogs.Ask(dialog);
                return file == null ? null : new[] { file, holders[chosen].Key.ToString() };
            }
        }

        public override void ExecuteBatch(string[] arguments)
        {
            var device = (OnlineDevice)Services.OnlineManager.GetOnlineDevice(new Guid(arguments[1]));
            using (Stream target = File.Create(arguments[0]))
                device.CreateFileUpload(target, device.SourceArchive).BeginUpload(true, null, null);
            new OpenProjectCommand().ExecuteBatch(new[] { arguments[0] });
        }
    }

    /// <summary>Copies a file onto the controller (arguments: client file, device file).</summary>
    [TypeGuid("{ede62c94-9e06-4d0e-b713-01c9c66351eb}")]
    public class FileDownloadCommand : StandardCommand
    {
        public override string Name { get { return "File Download"; } }

        public override string[] CreateBatchArguments()
        {
            return new[] { "", "" };
        }

        public override void ExecuteBatch(string[] arguments)
        {
            using (Stream source = File.OpenRead(arguments[0]))
                ActiveApplication.OnlineDevice.CreateFileDownload(source, arguments[1]).BeginDownload(true, null, null);
        }
    }

    /// <summary>Copies a file from the controller (arguments: client file, device file).</summary>
    [TypeGuid("{b099ed07-d6d3-4e2b-aed2-bf15b59c2f35}")]
    public class FileUploadCommand : StandardCommand
    {
        public override string Name { get { return "File Upload"; } }

        public override string[] CreateBatchArguments()
        {
            return new[] { "", "" };
        }

        public override void ExecuteBatch(string[] arguments)
        {
            using (Stream target = File.Create(arguments[0]))
                ActiveApplication.OnlineDevice.CreateFileUpload(target, arguments[1]).BeginUpload(true, null, null);
        }
    }
}
