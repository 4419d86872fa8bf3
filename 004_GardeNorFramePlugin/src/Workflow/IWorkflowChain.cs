using System;

namespace GardeNor.Frame.Plugin.Workflow
{
    /// <summary>
    /// Keeps the sequence of workflow screens and raises WorkflowItemChanged only for top-level
    /// switches.
    /// </summary>
    public interface IWorkflowChain
    {
        /// <summary>
        /// returns true if at least one workflow is running, false otherwise
        /// </summary>
        bool IsCurrentlySwitchedToAnyWorkflow { get; }

        /// <summary>
        /// switch to another workflow
        /// </summary>
        /// <param name="nextWorkflowItem">Workflow to be switched</param>
        void SwitchTo(AllWorkflows nextWorkflowItem);

        /// <summary>
        /// Event when a new workflow is shown
        /// Only fired for top-level workflows, not for sub workflows
        /// </summary>
        event Action<AllWorkflows> WorkflowItemChanged;

        /// <summary>
        /// for resetting/cleanup when moving between first and second screen again
        /// </summary>
        void CleanUp();

        /// <summary>
        /// Registers an item with its frame under an AllWorkflows key, so SwitchTo can later find
        /// it by that value.
        /// </summary>
        void Add(IWorkflowItem item, IMainFrame frame, AllWorkflows allWorkflows);
    }
}
