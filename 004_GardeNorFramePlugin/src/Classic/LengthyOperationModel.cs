using System.ComponentModel;
using _3S.CoDeSys.Core;

namespace GardeNor.Frame.Plugin.Classic
{
    /// <summary>
    /// State of the lengthy operation that is running (the current step, items done of the total,
    /// whether it can be and is being aborted), shown by the LengthyOperationControl. The frame
    /// hands it to the host as the progress callback of the host's own lengthy operations.
    /// </summary>
    public class LengthyOperationModel : IProgressCallback, INotifyPropertyChanged
    {
        private bool isActive;
        private string currentAction = string.Empty;
        private int itemsTotal = -1;
        private int itemsCompleted;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; OnPropertyChanged("IsActive"); }
        }

        public string CurrentAction
        {
            get { return currentAction; }
            private set { currentAction = value; OnPropertyChanged("CurrentAction"); }
        }

        /// <summary>
        /// Number of items of the current task; -1 while unknown.
        /// </summary>
        public int ItemsTotal
        {
            get { return itemsTotal; }
            private set { itemsTotal = value; OnPropertyChanged("ItemsTotal"); }
        }

        public int ItemsCompleted
        {
            get { return itemsCompleted; }
            private set { itemsCompleted = value; OnPropertyChanged("ItemsCompleted"); }
        }

        public bool Abortable { get; set; }

        public bool Aborting { get; private set; }

        /// <summary>
        /// Starts a new operation that cannot be aborted.
        /// </summary>
        public void StartNew()
        {
            Abortable = false;
            Aborting = false;
            CurrentAction = string.Empty;
            ItemsTotal = -1;
            ItemsCompleted = 0;
        }

        public void StartNewAbortable()
        {
            StartNew();
            Abortable = true;
        }

        /// <summary>
        /// Reports a step and the number of items completed since the last report.
        /// </summary>
        public void ShowProgress(string step, int itemsCompletedIncrement)
        {
            CurrentAction = step;
            ItemsCompleted += itemsCompletedIncrement;
        }

        public void Finish()
        {
            CurrentAction = string.Empty;
            ItemsTotal = -1;
            ItemsCompleted = 0;
        }

        void IProgressCallback.NextTask(string stTask, int nItemsTotal, string stItemsUnit)
        {
            CurrentAction = stTask;
            ItemsTotal = nItemsTotal;
            ItemsCompleted = 0;
        }

        void IProgressCallback.TaskProgress(string stItem, int nItemsCompletedIncrement)
        {
            ShowProgress(stItem, nItemsCompletedIncrement);
        }

        void IProgressCallback.TaskProgress(string stItem)
        {
            CurrentAction = stItem;
        }

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
