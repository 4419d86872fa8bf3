// Stand-in for the HMI designer program's API: that program is not to be had here.
using System;
using System.Windows.Forms;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.StandIn;

namespace JaldeMex.M_SolutionDesigner.VijeoDesignerIntegration
{
    /// <summary>The editor views of HMI applications, found by the host through this type guid.</summary>
    [TypeGuid("{099E35BF-0463-4f14-A2B2-5953644CA973}")]
    public class HMIApplicationEditorViewFactory : IModelessEditorViewFactory
    {
        public string Name
        {
            get { return "HMI application"; }
        }

        public IEditorView Create()
        {
            return new HMIApplicationEditorView();
        }
    }

    /// <summary>The designer's view of one HMI application: a plain label with its name.</summary>
    public class HMIApplicationEditorView : IEditorView, IEditor
    {
        private readonly Label label = new Label { Dock = DockStyle.Fill };

        public string Caption
        {
            get { return label.Text; }
        }

        public Control Control
        {
            get { return label; }
        }

        public IEditor Editor
        {
            get { return this; }
        }

        public int ProjectHandle { get; private set; }

        public Guid ObjectGuid { get; private set; }

        public void SetObject(int nProjectHandle, Guid objectGuid)
        {
            ProjectHandle = nProjectHandle;
            ObjectGuid = objectGuid;
            Reload();
        }

        public IMetaObject GetObjectToRead()
        {
            return Services.ObjectManager.GetObjectToRead(ProjectHandle, ObjectGuid);
        }

        public void Reload()
        {
            label.Text = GetObjectToRead().Name;
        }

        public void Save(bool commit)
        {
        }
    }
}
