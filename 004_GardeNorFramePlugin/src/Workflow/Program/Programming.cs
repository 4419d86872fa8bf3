/*
 * Workflow item whose Show delegates to the injected classic frame host; any main frame assigned
 * to it is discarded.
 */
using GardeNor.Frame.Plugin.Classic;
using GardeNor.Frame.Plugin.CoDeSys;

namespace GardeNor.Frame.Plugin.Workflow.Program
{
    public class Programming : IWorkflowItem
    {
        private readonly IClassicFrameHost host;

        public Programming(IClassicFrameHost host)
        {
            this.host = host;
        }

        public void Show()
        {
            host.Show();
        }

        public IMainFrame MainFrame
        {
            set { }
        }
    }
}
