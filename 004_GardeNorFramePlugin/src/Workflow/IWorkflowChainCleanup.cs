namespace GardeNor.Frame.Plugin.Workflow
{
    /// <summary>
    /// Implemented from workflow, that contains subworkflows
    /// Used for an additional cleanup method
    /// </summary>
    public interface IWorkflowChainCleanup
    {
        /// <summary>
        /// return the workflow that should be cleared, beside the current shown workflow
        /// </summary>
        WorkflowChain SubWorkflowChain();
    }
}
