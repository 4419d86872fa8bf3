// Stand-in for the host's API: the progress display of a lengthy operation.
namespace _3S.CoDeSys.Core
{
    public interface IProgressCallback
    {
        bool Abortable { get; set; }
        bool Aborting { get; }
        void Finish();
        void NextTask(string stTask, int nItemsTotal, string stItemsUnit);
        void TaskProgress(string stItem, int nItemsCompletedIncrement);
        void TaskProgress(string stItem);
    }
}
