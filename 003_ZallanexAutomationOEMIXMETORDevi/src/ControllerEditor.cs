/*
 * Supplies a device editor whose only page is a parameter tree view, shown in place of the generic
 * editor. The page is created in the constructor, subscribed to the frame's ParameterChanged event
 * once a frame is set, reloaded on request and disposed with the editor.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;

#endregion

namespace Zallanex.Automation.OEM.IXMETORDeviceEditor
{
	[TypeGuid("{45D81C58-9609-479c-BA0E-E6D85BE39E1E}")]
	public class ControllerEditor: IDeviceEditor
	{
		private IDeviceEditorFrame frame;
		private ParameterTreeTableView page;
		
		public ControllerEditor()
		{
			this.page = new ParameterTreeTableView(this);
		}
		
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				page.Dispose();
			}
		}
		
		#region Implementation of IDeviceEditor

		public IDeviceEditorFrame DeviceEditorFrame
		{
			set
			{
				frame = value;
				// A null frame is stored without subscribing the page.
				if (frame != null)
				{
					frame.ParameterChanged += page.ConnectorEditorFrame_ParameterChanged;
				}
			}
			get { return frame; }
		}
							
		public HideParameterDelegate GetParameterFilter()
		{
			return null;
		}

		public bool HideGenericEditor
		{
			get { return true; }
		}

		public IEditorPage[] Pages
		{
			get
			{ 
				// Each get builds a new one-element array holding the same page instance.
				return new IEditorPage[1] {page};
			}
		}

		public void Reload()
		{
			page.Reload();
		}

		public void Save(bool commit)
		{
		}

		#endregion		

		#region Implementation of IDisposable

		public void Dispose()
		{
			Dispose(true);
			// Finalization is suppressed once the page is released.
			GC.SuppressFinalize(this);

		}

		#endregion		
	}
}
