/*
 * Command that switches the running classic frame host to the machine configuration workflow. Its
 * name and tooltip come from localization keys, which are resolved again on every access.
 */
using _3S.CoDeSys.Core.Components;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.Workflow;

namespace GardeNor.Frame.Plugin.Classic.CustomCoDeSysCommands
{
    [TypeGuid("{5C7B4680-8B2D-4417-B08F-D79F75EC5E02}")]
    public class SwitchToConfigurationWorkflowCustomCommand : CoDeSysCustomCommandBase
    {
        public override string Name
        {
            get { return new Loc("Default:SwitchToConfigurationWorkflowFromClassic_Command_Name").Text; }
        }

        public override string ToolTipText
        {
            get { return new Loc("Default:SwitchToConfigurationWorkflowFromClassic_Command_Tooltip").Text; }
        }
        
        public override void ExecuteBatch(string[] arguments)
        {
            // When no classic host exists, the command does nothing.
            if(DoNotUseOnlyNeededForClassicView.ClassicFrameHost != null)
                DoNotUseOnlyNeededForClassicView.ClassicFrameHost.SwitchTo(AllWorkflows.MachineConfigurationWorkflow);
        }
    }
}
