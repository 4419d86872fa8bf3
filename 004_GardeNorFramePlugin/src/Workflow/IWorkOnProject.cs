namespace GardeNor.Frame.Plugin.Workflow
{
    /// <summary>
    /// A screen where you can decide what to do with a machine/project
    /// You can download, show a commissioning workflow or even edit the machine/project with the IDE.
    /// </summary>
    public interface IWorkOnProject
    {
        /// <summary>
        /// Takes the target screen as an AllWorkflows value, so every screen reachable from here
        /// needs an entry in that enum.
        /// </summary>
        void SwitchTo(AllWorkflows workflowItem);
    }
}
