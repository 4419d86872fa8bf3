/*
 * Runs as a custom command whose name and tooltip come from localisation keys; executing it asks
 * the classic frame host to switch to the report workflow.
 */
using _3S.CoDeSys.Core.Components;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.Workflow;

namespace GardeNor.Frame.Plugin.Classic.CustomCoDeSysCommands
{
    [TypeGuid("{6459366D-9E25-442f-A4F9-F2A31DE53148}")]
    class SwitchToReportWorkflowCustomCommand : CoDeSysCustomCommandBase
    {
        #region ICommandOverride

        public override string Name
        {
            get
            {
                return new Loc("Default:SwitchToReportWorkflowFromClassic_Command_Name").Text;
            }
        }

        public override string ToolTipText
        {
            get
            {
                return new Loc("Default:SwitchToReportWorkflowFromClassic_Command_Tooltip").Text;
            }
        }

        public override void ExecuteBatch(string[] arguments)
        {
            // The host is a static reference that may be null; in that case the command does
            // nothing and raises no error.
            if (DoNotUseOnlyNeededForClassicView.ClassicFrameHost != null)
                DoNotUseOnlyNeededForClassicView.ClassicFrameHost.SwitchTo(AllWorkflows.Report);
        }
        #endregion
    }
}
