/*
 * Holds the background brush, description text and running status for one online-state indicator,
 * and raises PropertyChanged for WPF bindings. IsWarningState and IsOnline are computed from
 * BackColor and State, not stored.
 */
using System.Windows.Media;
using System.ComponentModel;

namespace GardeNor.Frame.Plugin.ViewModel.Commissioning
{
    public class OnlineState : INotifyPropertyChanged
    {
        Brush backColor;
        public Brush BackColor
        {
            get
            {
                return backColor;
            }
            set
            {
                backColor = value;
                // IsWarningState is derived from BackColor, so it is raised here too, or its
                // bindings would keep the old value.
                OnPropertyChanged("BackColor");
                OnPropertyChanged("IsWarningState");
            }
        }

        public bool IsWarningState
        {
            get
            {
                // Brush has no equality operator of its own, so this compares references, and a
                // separately created red brush gives false.
                return BackColor == Brushes.Red;
            }
        }

        public enum RunningStatus : int
        {
            // State of PlcLogic
            run = 0,
            stop = 1,
            halt_on_bp = 2,
            debug_step = 3,
            single_cycle = 4,
            // State of device(online/broswser mode)
            logged_in = 5,
            not_logged_in = 6,
            none = 7,
        }

        /// <summary>
        /// Setting State raises no PropertyChanged, so bindings to State or IsOnline do not refresh
        /// on their own.
        /// </summary>
        public RunningStatus State
        {
            get; set;
        }

        string description;
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }

        public bool IsOnline
        {
            get
            {
                // Each PLC logic state (run through single_cycle) and logged_in counts as online.
                if (State == RunningStatus.none || State == RunningStatus.not_logged_in)
                {
                    return false;
                }
                else
                    return true;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
