// Stand-in for the host's API: the value of a generic tree-table cell, and its kinds.
namespace _3S.CoDeSys.Controls.Controls
{
    public enum GenericCellDataType
    {
        Range32,
        FixedChoice
    }

    public abstract class GenericCellTreeTableViewCellData
    {
        protected GenericCellTreeTableViewCellData(GenericCellDataType type)
        {
            Type = type;
        }

        public GenericCellDataType Type { get; private set; }
    }
}
