/*
 * Passes frame-level requests through to the host engine that SystemInstances.Engine returns.
 * Frame access, saving editors, reporting UI readiness and the device-repository lookup go to that
 * engine or to the component manager. Viewing devices and opening the options dialog run standard
 * commands by GUID through the engine's command manager. No state is kept: each call fetches the
 * engine again.
 */
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.DeviceObject;
using GardeNor.Frame.Plugin.Classic;
using ICommandManager = _3S.CoDeSys.Core.ICommandManager2;
using ISystemEngine = GardeNor.Frame.Plugin.CoDeSys.ISystemEngine;


namespace GardeNor.Frame.Plugin.CoDeSys
{
	public class SystemEngine : ISystemEngine
	{
		private static readonly System.Guid GUID_VIEWDEVICESCOMMAND = new System.Guid("{954125EC-3A22-4054-84FB-10609B9F1F5C}");

		/// <summary>
		/// Read on every access, so each member acts on whatever engine SystemInstances holds at
		/// call time.
		/// </summary>
		private static IEngine SystemEngineProxy
		{
			get { return SystemInstances.Engine; }
		}

		public IFrame Frame
        {
            get
            {
                return SystemEngineProxy.Frame;
            }
            set
            {
                SystemEngineProxy.Frame = value;
            }
        }

        public IFrame CreateClassicFrame()
		{
			// A direct cast, so a component that is not an IFrame throws InvalidCastException.
			return (IFrame)ComponentManager.Singleton.CreateInstance(ClassicFrameHost.ORIGINAL_FRAME_GUID);
		}

		public void SaveAllEditors()
		{
			SystemEngineProxy.EditorManager.SaveAllEditors(true);
		}

		public void ViewDevices()
		{
			SystemEngine.ExecuteStandardCommand(GUID_VIEWDEVICESCOMMAND);
		}

		public void ShowOptionsDialog()
		{
			SystemEngine.ExecuteStandardCommand(new System.Guid("{3e80809e-1bbe-4f49-8667-74991e16fe82}"));
		}

		public IDeviceRepository GetDeviceRepository()
		{
			return (IDeviceRepository)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(IDeviceRepository).FullName);
		}

		public void CloseAllFormsOwnedByClassicFrame()
		{
            // Works on the frame currently set on the engine, so Frame and its Form must be
            // non-null here.
            System.Windows.Forms.Form[] ownedForms = this.Frame.Form.OwnedForms;
            for (int i = 0; i < ownedForms.Length; i++)
            {
                System.Windows.Forms.Form current = ownedForms[i];
                current.Close();
            }
        }

		public void ReportUIReady()
		{
			SystemEngineProxy.ReportUIReady();
		}

		private static void ExecuteStandardCommand(System.Guid guid)
		{
			SystemEngine.CommandManager.ExecuteStandardCommand(guid, false);
		}

		private static ICommandManager CommandManager
		{
			get
			{
				// A direct cast to ICommandManager2, which provides ExecuteStandardCommand. An
				// engine whose command manager lacks that interface throws here.
				return (ICommandManager)SystemEngineProxy.CommandManager;
			}
		}
	}
}
