/*
 * Pairs the classic-mode switch with a window swap. Showing calls the switch-to-classic hook, then
 * swaps from the main form to the given form. Hiding undoes both and passes on the next workflow.
 */
using GardeNor.Frame.Plugin.Classic;
using System.Windows.Forms;

namespace GardeNor.Frame.Plugin.Workflow
{
	public class ComposedToggleClassic
	{
		private readonly ToggleClassic toggleClassic;
		private readonly ToggleForms toggleWindows;
		private readonly Form mainForm;
		
		public ComposedToggleClassic(ToggleClassic toggleClassic, ToggleForms toggleWindows, Form mainForm)
		{
			this.toggleClassic = toggleClassic;
			this.toggleWindows = toggleWindows;
			this.mainForm = mainForm;
		}
		
		public void CallInShow(Form form)
		{
			this.toggleClassic.CallWhenSwitchingToClassic();
			this.toggleWindows.Apply(this.mainForm, form);
		}
		
		public void CallInHide(AllWorkflows nextWorkflow, Form form)
		{
			this.toggleClassic.CallWhenSwitchingBackFromClassic(nextWorkflow);
			this.toggleWindows.Apply(form, this.mainForm);
		}
	}
}
