/*
 * Holds one user-defined project information field, with an index, title, content and selected
 * flag, for data binding. Setting Title, Content or IsSelected stores the value, then passes the
 * whole field to the save callback, then raises PropertyChanged. The callback therefore already
 * sees the new value before listeners are told. The one-argument constructor installs a callback
 * that does nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace GardeNor.Frame.Plugin.CoDeSys.Properties
{
    public class CustomInformationField : System.ComponentModel.INotifyPropertyChanged
    {
        private string content;
        private bool isSelected;
        private string title;
        private event PropertyChangedEventHandler _FieldInfoPropertyChanged;
        private int mIndex;

        private readonly Action<CustomInformationField> saveContent;
        
        public CustomInformationField(int fieldindex)
        {
            FieldIndex = fieldindex;
            saveContent = ignore => { };
        }

        /// <summary>
        /// Fields are assigned directly, so construction neither saves nor notifies. A null
        /// callback would throw at the first set of Title, Content or IsSelected.
        /// </summary>
        public CustomInformationField(int fieldindex, string content, bool isSelected, string title, Action<CustomInformationField> saveContent)
        {
            this.FieldIndex = fieldindex;
            this.content = content;
            this.isSelected = isSelected;
            this.saveContent = saveContent;
            this.title = title;
        }

        /// <summary>
        /// Unlike the other properties, setting FieldIndex neither saves nor raises
        /// PropertyChanged.
        /// </summary>
        public int FieldIndex
        {
            get { return this.mIndex; }
            set { this.mIndex = value; }
        }

        public string Title
        {
            set
            {
                this.title = value;
                this.saveContent(this);
                OnPropertyChanged("Title");
            }
            get { return this.title; }
        }

        public string Content
        {
            set
            {
                this.content = value;
                this.saveContent(this);
                OnPropertyChanged("Content");
            }
            get { return this.content; }
        }

        public bool? IsSelected
        {
            set
            {
                // Null and false both store false, so the getter never returns null.
                this.isSelected = value.GetValueOrDefault() == true;
                this.saveContent(this);
                OnPropertyChanged("IsSelected");
            }
            get { return this.isSelected; }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _FieldInfoPropertyChanged += value; }
            remove { _FieldInfoPropertyChanged -= value; }
        }

        public void OnPropertyChanged(string name)
        {
            // Invoking an event with no subscribers would throw, hence the null check.
            if (_FieldInfoPropertyChanged != null)
                _FieldInfoPropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
