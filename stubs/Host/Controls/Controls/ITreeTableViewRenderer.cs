// Stand-in for the host's API: the renderers that draw tree-table cells as a label, an icon
// and a label, or a generic value; derived renderers choose the text colour.
using System.Drawing;
using System.Windows.Forms;

namespace _3S.CoDeSys.Controls.Controls
{
    public interface ITreeTableViewRenderer
    {
        void DrawCell(Graphics graphics, Rectangle bounds, TreeTableViewNode node, int columnIndex, Font font);
        Brush GetTextBrush(TreeTableViewNode node, int columnIndex);
    }

    public class LabelTreeTableViewRenderer : ITreeTableViewRenderer
    {
        private readonly bool _pathEllipses;

        public LabelTreeTableViewRenderer(bool pathEllipses)
        {
            _pathEllipses = pathEllipses;
        }

        protected virtual Brush GetForeColorBrush(TreeTableViewNode node, int columnIndex)
        {
            return new SolidBrush(SystemColors.WindowText);
        }

        public Brush GetTextBrush(TreeTableViewNode node, int columnIndex)
        {
            return GetForeColorBrush(node, columnIndex);
        }

        public virtual void DrawCell(Graphics graphics, Rectangle bounds, TreeTableViewNode node, int columnIndex, Font font)
        {
            object value = node.CellValues[columnIndex];
            IconLabelTreeTableViewCellData iconLabel = value as IconLabelTreeTableViewCellData;
            if (iconLabel != null && iconLabel.Image != null)
            {
                graphics.DrawImage(iconLabel.Image, bounds.X, bounds.Y, 16, 16);
                bounds = new Rectangle(bounds.X + 18, bounds.Y, bounds.Width - 18, bounds.Height);
            }
            StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
            format.Trimming = _pathEllipses ? StringTrimming.EllipsisPath : StringTrimming.EllipsisCharacter;
            using (Brush brush = GetForeColorBrush(node, columnIndex))
                graphics.DrawString(value == null ? string.Empty : value.ToString(), font, brush, bounds, format);
        }
    }

    public class IconLabelTreeTableViewRenderer : LabelTreeTableViewRenderer
    {
        public IconLabelTreeTableViewRenderer(bool pathEllipses) : base(pathEllipses)
        {
        }
    }

    public class GenericCellTreeTableViewRenderer : LabelTreeTableViewRenderer
    {
        public GenericCellTreeTableViewRenderer() : base(false)
        {
        }
    }
}
