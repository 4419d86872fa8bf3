// Stand-in for the host's API: a node of a tree-table model, implemented by the plug-ins.
namespace _3S.CoDeSys.Controls.Controls
{
    public interface ITreeTableNode
    {
        int ChildCount { get; }
        ITreeTableNode GetChild(int index);
        int GetIndex(ITreeTableNode node);
        object GetValue(int columnIndex);
        bool HasChildren { get; }
        bool IsEditable(int columnIndex);
        ITreeTableNode Parent { get; }
        void SetValue(int columnIndex, object value);
        void SwapChildren(int index1, int index2);
    }
}
