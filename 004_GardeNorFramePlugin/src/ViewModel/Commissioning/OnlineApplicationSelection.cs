 /*
  * Tracks whether one online application is picked, starting from whether it is already logged in
  * when the object is built. Every write to IsSelected raises PropertyChanged, so a bound WPF view
  * updates, and Name is fixed at construction.
  */
 using System.ComponentModel;

namespace GardeNor.Frame.Plugin.ViewModel.Commissioning
{
    /// <summary>
    /// The selection state of an online applications
    /// </summary>
    public class OnlineApplicationSelection : INotifyPropertyChanged
    {
        private bool isSelected;
        public GardeNor.Frame.Plugin.CoDeSys.Commissioning.OnlineApplication onlineApplication;
        public OnlineApplicationSelection(GardeNor.Frame.Plugin.CoDeSys.Commissioning.OnlineApplication onlineApplication, string name)
        {
            this.onlineApplication = onlineApplication;
            Name = name;
            // This goes through the property setter, so the change event fires here too, but
            // nothing can be subscribed yet during construction.
            IsSelected = onlineApplication.IsLoggedIn();
        }

        /// <summary>
        /// Whether the application is selected. Initially whether it is logged in.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // The event is raised on every assignment, even when the value does not change.
                isSelected = value;
                this.OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// The custom name of this application
        /// </summary>
        public string Name { get; private set; }

        public void OnPropertyChanged(string name)
        {
            // Without this check, raising the event with no subscribers would throw a
            // NullReferenceException.
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
