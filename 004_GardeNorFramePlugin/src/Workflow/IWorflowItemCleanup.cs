namespace GardeNor.Frame.Plugin.Workflow
{
    /// <summary>
    /// some updates in a workflowitem that need to be done after the first show of the workflowitem
    /// </summary>
    public interface IWorflowItemCleanup
    {
        /// <summary>
        /// Runs after the item has been shown for the first time, not before.
        /// </summary>
        void Cleanup();
    }
}
