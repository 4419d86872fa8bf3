/*
 * CODESYS custom command that switches the classic frame host to the project properties workflow.
 * Name and tooltip are looked up from localization on every read. The batch arguments are ignored,
 * and nothing happens if no classic frame host is set.
 */
using _3S.CoDeSys.Core.Components;
using GardeNor.Frame.Plugin;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.Workflow;

namespace GardeNor.Frame.Plugin.Classic.CustomCoDeSysCommands
{
    /// <summary>
    /// The TypeGuid identifies this command type in the CODESYS component system.
    /// </summary>
    [TypeGuid("{63394CE5-9E38-443e-AFFA-A0FEBCAC837C}")]
    public class SwitchToPropertiesWorkflowCustomCommand : CoDeSysCustomCommandBase
    {
        public override string Name
        {
            get
            {
                return new Loc("Default:SwitchToPropertiesWorkflowFromClassic_Command_Name").Text;
            }
        }

        public override string ToolTipText
        {
            get
            {
                return new Loc("Default:SwitchToPropertiesWorkflowFromClassic_Command_Tooltip").Text;
            }
        }

        public override void ExecuteBatch(string[] arguments)
        {
            // The static host is checked for null before the switch, so running without a classic
            // view does nothing.
            if (DoNotUseOnlyNeededForClassicView.ClassicFrameHost != null)
                DoNotUseOnlyNeededForClassicView.ClassicFrameHost.SwitchTo(AllWorkflows.ProjectProperties);
        }
    }
}
