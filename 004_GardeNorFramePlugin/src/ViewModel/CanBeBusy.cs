/*
 * Keeps one busy flag for a view model and raises PropertyChanged for IsBusy only when the flag
 * actually flips, so repeated BeBusy calls notify once. Callers either pair BeBusy with BeNotBusy
 * or wrap work in BeBusyWhile, which clears the flag even if the action throws.
 */
using System;
using System.ComponentModel;

namespace GardeNor.Frame.Plugin.ViewModel
{
    public class CanBeBusy : INotifyPropertyChanged
    {
        #region Public properties

        /// <summary>
        /// Indicates if application is busy or not
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            private set
            {
                bool changed = false;
                if (isBusy != value)
                {
                    changed = true;
                    isBusy = value;
                }

                // The event fires after the field is updated, so handlers that read IsBusy see the
                // new value.
                if (changed && PropertyChanged != null)
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs("IsBusy"));
            }
        }

        #endregion

        #region Public methods

        public void BeBusyWhile(Action action)
        {
            try
            {
                this.IsBusy = true;
                action.Invoke();
            }
            finally
            {
                // This clears the flag unconditionally, so a nested BeBusyWhile ends the busy
                // state as soon as its inner action returns.
                this.IsBusy = false;
            }
        }

        public void BeBusy()
        {
            this.IsBusy = true;
        }

        public void BeNotBusy()
        {
            this.IsBusy = false;
        }

        #endregion

        #region Interface INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Private attributes

        private bool isBusy;

        #endregion
    }
}
