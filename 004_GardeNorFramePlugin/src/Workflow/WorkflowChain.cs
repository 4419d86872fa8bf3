/*
 * Keeps one registered screen for each AllWorkflows key and tracks which one is shown. Add gives
 * every item its own PersonalMainFrame over the shared frame, plus cleanup actions that hide that
 * frame and make its right-hand panel visible again. SwitchTo first tears down the current item
 * (its nested chains, then its own Cleanup, then those actions) and only then shows the new item
 * and raises WorkflowItemChanged. A key must therefore be added before anything switches to it.
 */
using System;
using System.Collections.Generic;

namespace GardeNor.Frame.Plugin.Workflow
{
    public class WorkflowChain :
        IWorkflowChain
    {
        private readonly Dictionary<AllWorkflows, Box> workflows = new Dictionary<AllWorkflows, Box>();
        private Box current;

        private class Box
        {
            public IWorkflowItem item;

            public List<Action> Cleanups { get { return cleanups; } }
            private readonly List<Action> cleanups = new List<Action>();
        }

        public bool IsCurrentlySwitchedToAnyWorkflow
        {
            get
            {
                return !(current == null);
            }
        }

        public void SwitchTo(AllWorkflows nextWorkflowItem)
        {
            CleanUp();

            // An unregistered key throws here, after cleanup, which leaves no screen current.
            current = workflows[nextWorkflowItem];
            current.item.Show();
            if(WorkflowItemChanged != null)
            {
                WorkflowItemChanged(nextWorkflowItem);
            }
        }

        public void CleanUp()
        {
            CleanUpCurrentWorkflow();
        }

        public event Action<AllWorkflows> WorkflowItemChanged;

        private void CleanUpCurrentWorkflow()
        {
            if (current != null)
            {
                var subWorkflows = current.item as IWorkflowChainCleanup;
                if (subWorkflows != null)
                    CleanupSubWorkflows(subWorkflows.SubWorkflowChain());

                var cleaning = current.item as IWorflowItemCleanup;
                if (cleaning != null)
                    cleaning.Cleanup();

                current.Cleanups.ForEach(cleanup => cleanup.Invoke());

                current = null;
            }
        }

        /// <summary>
        /// Recurses through nested chains and cleans each item before its sub-chains, the reverse
        /// of the top-level order; the nested chain's current is not reset, so that chain still
        /// reports being switched.
        /// </summary>
        public void CleanupSubWorkflows(WorkflowChain workflowchain)
        {
            if (workflowchain.current != null)
            {
                if (workflowchain.current.item is IWorflowItemCleanup)
                    ((IWorflowItemCleanup)workflowchain.current.item).Cleanup();

                if (workflowchain.current.item is IWorkflowChainCleanup)
                    CleanupSubWorkflows(((IWorkflowChainCleanup)workflowchain.current.item).SubWorkflowChain());
                
                workflowchain.current.Cleanups.ForEach(cleanup => cleanup.Invoke());
            }

        }

        public void Add(IWorkflowItem item, IMainFrame frame, AllWorkflows allWorkflows)
        {
            AddAndReturnBox(frame, item, allWorkflows);
        }

        private void AddAndReturnBox(IMainFrame frame, IWorkflowItem item, AllWorkflows allWorkflows)
        {
            var personalMainFrame = new PersonalMainFrame(frame);
            item.MainFrame = personalMainFrame;

            var box = new Box { item = item };
            box.Cleanups.Add(personalMainFrame.HideAll);
            box.Cleanups.Add(() => personalMainFrame.IsRightHandPanelVisible = true);

            // Adding the same key twice throws, and the earlier box stays registered.
            workflows.Add(allWorkflows, box);
        }

    }
}
