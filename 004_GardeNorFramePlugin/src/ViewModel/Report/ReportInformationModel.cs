/*
 * View model holding the report metadata shown for the object picked in the report selection.
 * HandleObjectSelection is handed to SelectedObject as its callback; on each call it resets every
 * field to placeholders and then fills them from the selection, taking project items from
 * PrintObjectInformationService and projects from their name and project information. Every
 * property setter raises PropertyChanged with the property's name so bound views refresh. A
 * selection of any other type leaves all placeholders in place.
 */
using System;
using System.ComponentModel;
using GardeNor.Frame.Plugin.CoDeSys.Report;
using GardeNor.Frame.Plugin.CoDeSys.Commissioning;
using GardeNor.Frame.Plugin.CoDeSys.Properties;
using GardeNor.Frame.Plugin.CoDeSys;
using _3S.CoDeSys.DeviceObject;
using GardeNor.Frame.Plugin.Domain;

namespace GardeNor.Frame.Plugin.ViewModel.Report
{
    /// <summary>
    /// The report information representation
    /// including the selection status
    /// </summary>
    public class ReportInformationModel : INotifyPropertyChanged
    {
        private string _printoutDescription;
        private string _description;
        private string _vendor;
        private string _author;
        private string _version;
        private string _opensWith;
        private string _objectType;
        private string _objectFullName;
        private string _objectName;

        private SelectedObject _selectedObject;

        public ReportInformationModel()
        {
            _selectedObject = new SelectedObject(HandleObjectSelection);

            // Fields start at the placeholders before any selection, so bindings never see the
            // initial nulls.
            SetDefaultValues();
        }

        public SelectedObject SelectedObject
        {
            get { return _selectedObject; }
        }

        public string ObjectName
        {
            get
            {
                return this._objectName;
            }
            set
            {
                this._objectName = value;
                // Raised on every assignment, even when the value is unchanged; the string must
                // match the property name for bindings to react.
                this.OnPropertyChanged("ObjectName");
            }
        }

        public string ObjectFullName
        {
            get
            {
                return this._objectFullName;
            }
            set
            {
                this._objectFullName = value;
                this.OnPropertyChanged("ObjectFullName");
            }
        }

        public string ObjectType
        {
            get
            {
                return this._objectType;
            }
            set
            {
                this._objectType = value;
                this.OnPropertyChanged("ObjectType");
            }
        }

        public string OpensWith
        {
            get
            {
                return this._opensWith;
            }
            set
            {
                this._opensWith = value;
                this.OnPropertyChanged("OpensWith");
            }
        }

        public string Version
        {
            get
            {
                return this._version;
            }
            set
            {
                this._version = value;
                this.OnPropertyChanged("Version");
            }
        }

        public string Author
        {
            get
            {
                return this._author;
            }
            set
            {
                this._author = value;
                this.OnPropertyChanged("Author");
            }
        }

        public string Vendor
        {
            get
            {
                return this._vendor;
            }
            set
            {
                this._vendor = value;
                this.OnPropertyChanged("Vendor");
            }
        }

        public string Description
        {
            get
            {
                return this._description;
            }
            set
            {
                this._description = value;
                this.OnPropertyChanged("Description");
            }
        }

        public string PrintoutDescription
        {
            get
            {
                return this._printoutDescription;
            }
            set
            {
                this._printoutDescription = value;
                this.OnPropertyChanged("PrintoutDescription");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public, so other code can also raise a change notification; it does nothing when no
        /// handler is subscribed.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private void HandleObjectSelection(AbstractReportModel selected)
        {
            // Resetting first keeps values of a previous selection from surviving, e.g. picking a
            // project after an item shows Vendor as "-" instead of the item's vendor.
            SetDefaultValues();

            if (selected is ReportProjectItemModel)
            {
                ReportProjectItemModel reportProjectItem = selected as ReportProjectItemModel;
                if (reportProjectItem != null)
                {
                    // The service is built from the item's id and its project handle; each
                    // non-null value replaces its placeholder, and a null value keeps "-" or the
                    // empty description.
                    IPrintObjectInformationService prService = new PrintObjectInformationService(reportProjectItem.DomainObject.Id,
                                                                                              	 reportProjectItem.DomainObject.Project.Handle);

                    if (prService.ObjectName != null)
                    {
                        this.ObjectName = prService.ObjectName;
                    }

                    if (prService.ObjectFullName != null)
                    {
                        this.ObjectFullName = prService.ObjectFullName;
                    }

                    if (prService.ObjectType != null)
                    {
                        this.ObjectType = prService.ObjectType;
                    }

                    if (prService.ObjectVersion != null)
                    {
                        this.Version = prService.ObjectVersion;
                    }

                    if (prService.ObjectOpensWith != null)
                    {
                        this.OpensWith = prService.ObjectOpensWith;
                    }

                    if (prService.ObjectAuthor != null)
                    {
                        this.Author = prService.ObjectAuthor;
                    }

                    if (prService.ObjectVendor != null)
                    {
                        this.Vendor = prService.ObjectVendor;
                    }

                    if (prService.ObjectDescription != null)
                    {
                        this.Description = prService.ObjectDescription;
                    }

                    if (prService.ObjectPrintoutDescription != null)
                    {
                        this.PrintoutDescription = prService.ObjectPrintoutDescription;
                    }
                }
            }

            if (selected is ReportProjectModel)
            {
                ReportProjectModel reportProject = selected as ReportProjectModel;
                if (reportProject != null)
                {
                    // Projects fill only ObjectName, Author and Description; unlike the item
                    // branch, Author and Description are assigned even when they are null.
                    this.ObjectName = reportProject.DomainObject.Name;
                    IProjectInformation projectInformation = reportProject.DomainObject.GetProjectInformation();

                    if (projectInformation != null)
                    {
                        this.Author = projectInformation.Author;
                        this.Description = projectInformation.Description;
                    }
                }
            }
        }

        private void SetDefaultValues()
        {
            // Single-value fields show "-" when unknown, while both description fields fall back
            // to empty strings.
            this.ObjectName = "-";
            this.ObjectFullName = "-";
            this.ObjectType = "-";
            this.Version = "-";
            this.OpensWith = "-";
            this.Author = "-";
            this.Vendor = "-";
            this.Description = "";
            this.PrintoutDescription = "";
        }
    }
}
