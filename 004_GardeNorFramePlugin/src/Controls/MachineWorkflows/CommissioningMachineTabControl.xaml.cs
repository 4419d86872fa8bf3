/*
 * Code-behind that builds a user control holding one named TabControl with its one tab.
 */
using System.Windows.Controls;

namespace GardeNor.Frame.Plugin.Controls.MachineWorkflows
{
	public partial class CommissioningMachineTabControl : UserControl
	{
		public CommissioningMachineTabControl()
		{
			this.InitializeComponent();
		}
	}
}
