// Stand-in for the host's API: the input assistant. The host's dialog browses the project's
// items of the given categories; this plain dialog lets the user type the item's path.
using System;
using System.Linq;
using System.Windows.Forms;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.InputAssistant;

namespace _3S.CoDeSys.StandIn
{
    [TypeGuid("{D2F02EDB-8505-46aa-A9FA-C12B12910F74}")]
    public class InputAssistantService : IInputAssistantService
    {
        public string Invoke(IInputAssistantCategory[] categories, object initialCategory, object initialText, object filter,
            object history, object options, int projectHandle, Guid applicationGuid, IWin32Window owner)
        {
            using (Form dialog = new Form())
            {
                dialog.Text = "Input Assistant: " + string.Join(", ", categories.Select(c => c.Name));
                dialog.ClientSize = new System.Drawing.Size(360, 70);
                TextBox path = new TextBox();
                path.SetBounds(8, 8, 344, 20);
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
                ok.SetBounds(196, 38, 75, 24);
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                cancel.SetBounds(277, 38, 75, 24);
                dialog.Controls.AddRange(new Control[] { path, ok, cancel });
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                // The typed path is returned as it stands, without checking that it names an item
                // of the categories, which the host's browsing dialog only offers.
                return dialog.ShowDialog(owner) == DialogResult.OK ? path.Text : null;
            }
        }
    }

    [TypeGuid("{D21A3FC9-711A-4446-BC4F-AFDB13D4D084}")]
    public class POUsInputAssistantCategory : IPOUsInputAssistantCategory, IInputAssistantCategory2
    {
        public string Name { get; set; }
        public Operator[] POUTypes { get; set; }
        public CategoryFlags Flags { get; private set; }

        public void SetFlag(CategoryFlags flag, bool value)
        {
            Flags = value ? Flags | flag : Flags & ~flag;
        }
    }
}
