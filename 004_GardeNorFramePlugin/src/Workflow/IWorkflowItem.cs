/*
 * Items passed to IWorkflowChain.Add offer Show and accept an IMainFrame through a write-only
 * property.
 */
namespace GardeNor.Frame.Plugin.Workflow
{
    using System.Windows;

    public interface IWorkflowItem
    {
        void Show();
        IMainFrame MainFrame { set; }
    }
}
