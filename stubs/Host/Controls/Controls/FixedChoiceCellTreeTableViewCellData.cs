// Stand-in for the host's API: a cell value chosen from a fixed list of items.
using System.Collections;

namespace _3S.CoDeSys.Controls.Controls
{
    public class FixedChoiceCellTreeTableViewCellData : GenericCellTreeTableViewCellData
    {
        public FixedChoiceCellTreeTableViewCellData(int selection, IList items)
            : base(GenericCellDataType.FixedChoice)
        {
            Selection = selection;
            Items = items;
        }

        public int Selection { get; private set; }
        public IList Items { get; private set; }

        public override string ToString()
        {
            return Selection >= 0 && Selection < Items.Count ? Items[Selection].ToString() : string.Empty;
        }
    }
}
