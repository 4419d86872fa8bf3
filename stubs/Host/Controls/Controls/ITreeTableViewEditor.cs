// Stand-in for the host's API: the editors of tree-table columns. An editor turns the text
// the user typed or chose into the new cell value, or null when it refuses the text.
namespace _3S.CoDeSys.Controls.Controls
{
    public interface ITreeTableViewEditor
    {
        object Parse(object oldValue, string text);
    }

    public class TextBoxTreeTableViewEditor : ITreeTableViewEditor
    {
        public static readonly TextBoxTreeTableViewEditor TextBox = new TextBoxTreeTableViewEditor();

        public object Parse(object oldValue, string text)
        {
            return text;
        }
    }

    public class IconTextBoxTreeTableViewEditor : TextBoxTreeTableViewEditor
    {
        public static new readonly IconTextBoxTreeTableViewEditor TextBox = new IconTextBoxTreeTableViewEditor();
    }

    /// <summary>Edits range and fixed-choice cells; "Silent" refuses bad text without a message.</summary>
    public class GenericCellTreeTableViewEditor : ITreeTableViewEditor
    {
        public static readonly GenericCellTreeTableViewEditor Silent = new GenericCellTreeTableViewEditor();

        public object Parse(object oldValue, string text)
        {
            FixedChoiceCellTreeTableViewCellData choice = oldValue as FixedChoiceCellTreeTableViewCellData;
            if (choice != null)
            {
                for (int i = 0; i < choice.Items.Count; i++)
                {
                    if (choice.Items[i].ToString() == text)
                        return new FixedChoiceCellTreeTableViewCellData(i, choice.Items);
                }
                return null;
            }
            Range32CellTreeTableViewCellData range = oldValue as Range32CellTreeTableViewCellData;
            return range != null ? range.WithValue(text) : null;
        }
    }
}
