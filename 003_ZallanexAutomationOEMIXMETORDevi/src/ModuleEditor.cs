/*
 * Module editor that uses a parameter tree-table view as its page and then registers events.
 */
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using _3S.CoDeSys.Core.Components;


namespace Zallanex.Automation.OEM.IXMETORDeviceEditor
{
	[TypeGuid("{98064D67-0459-4207-808E-B4CB237F3205}")]
	public class ModuleEditor : IXMETORBasicConnectorEditor
	{		
		public ModuleEditor() : base()
		{
			page = new ParameterTreeTableView(this);
			RegisterEvents();
		}

	}
}
