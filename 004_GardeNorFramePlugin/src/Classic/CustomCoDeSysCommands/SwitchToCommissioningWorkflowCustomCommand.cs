/*
 * Provides a command with a localised name and tooltip that, when run as a batch command, switches
 * the classic frame host to the commissioning workflow. While no classic frame host is registered,
 * running it does nothing.
 */
using _3S.CoDeSys.Core.Components;
using GardeNor.Frame.Plugin.Localisation;

namespace GardeNor.Frame.Plugin.Classic.CustomCoDeSysCommands
{
    [TypeGuid("{72826157-C7C6-4cc9-8E4F-2EA1A7AD2239}")]
    class SwitchToCommissioningWorkflowCustomCommand : CoDeSysCustomCommandBase
    {
        public override string Name
        {
            get {
                // Name and tooltip are looked up again from their localisation keys on every read.
                return new Loc("Default:SwitchToCommissioningWorkflowFromClassic_Command_Name").Text;
            }
        }
		
		public override string ToolTipText
        {
            get {
                return new Loc("Default:SwitchToCommissioningWorkflowFromClassic_Command_Tooltip").Text;
            }
        }

        public override void ExecuteBatch(string[] arguments)
        {
            if(DoNotUseOnlyNeededForClassicView.ClassicFrameHost != null)
                DoNotUseOnlyNeededForClassicView.ClassicFrameHost.SwitchTo(Workflow.AllWorkflows.Commissioning);
        }
    }
}
