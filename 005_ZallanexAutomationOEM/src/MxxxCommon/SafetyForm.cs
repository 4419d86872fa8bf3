// Part of the maker's library MxxxCommon.
using System.Drawing;
using System.Windows.Forms;

namespace MxxxCommon
{
    /// <summary>
    /// Asks the user to confirm a change that affects the machine's safety: a title, a bold
    /// header and the text, with OK and Cancel. ShowDialog returns the button pressed.
    /// </summary>
    public class SafetyForm : Form
    {
        public SafetyForm(string title, string header, string text)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(460, 200);

            Label headerLabel = new Label();
            headerLabel.Text = header;
            headerLabel.Font = new Font(Font, FontStyle.Bold);
            headerLabel.SetBounds(12, 12, 436, 20);

            Label textLabel = new Label();
            textLabel.Text = text;
            textLabel.SetBounds(12, 38, 436, 116);

            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(292, 164, 75, 24);

            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(373, 164, 75, 24);

            Controls.AddRange(new Control[] { headerLabel, textLabel, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
