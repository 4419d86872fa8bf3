// Stand-in for the host's API: a cell showing an icon and a label.
using System.Drawing;

namespace _3S.CoDeSys.Controls.Controls
{
    public class IconLabelTreeTableViewCellData
    {
        public IconLabelTreeTableViewCellData(Image image, string label)
        {
            Image = image;
            Label = label;
        }

        public Image Image { get; private set; }
        public string Label { get; private set; }

        public override string ToString()
        {
            return Label;
        }
    }
}
