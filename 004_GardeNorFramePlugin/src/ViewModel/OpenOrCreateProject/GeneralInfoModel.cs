/*
 * Holds a title and message for data binding; each setter stores the value and then raises
 * PropertyChanged with that property's name, so bound views refresh.
 */
using System;
using System.ComponentModel;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
    internal class GeneralInfoModel : INotifyPropertyChanged
    {
        private string title;
        /// <summary> Window Title </summary>
        public String Title
        {
            get { return this.title; }
            // The event fires even when the value is unchanged, and the name string must match the
            // property name for bindings to update.
            set { this.title = value; OnPropertyChanged("Title"); }
        }
        private string message;
        /// <summary> Windows Content </summary>
        public String Message
        {
            get { return this.message; }
            set { this.message = value; OnPropertyChanged("Message"); }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string name)
        {
            // Skips raising when no handler has subscribed.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }

}
