/*
 * Base for project picking screens. It passes a chosen project file to the injected handler
 * through canBeBusy.BeBusyWhile, exposes the selected list index with change notification, and
 * turns project descriptions into Machine objects. Subclasses decide which machines are listed and
 * whether the file type filter shows.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.OpenOrCreateProject;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
    public abstract class AbstractMachineSelectionModel : IMachineSelectionModel, IHandleProjectSelection, INotifyPropertyChanged
    {
        readonly IHandleProjectSelection handleProjectSelection;
        private readonly CanBeBusy canBeBusy = new CanBeBusy();
        /// <summary>
        /// Static, so every instance of every subclass shares one value and the last write wins;
        /// setting it raises no PropertyChanged.
        /// </summary>
        protected static bool contextMenuEnabled;

        protected AbstractMachineSelectionModel(IHandleProjectSelection handleProjectSelection)
        {
            this.handleProjectSelection = handleProjectSelection;
        }

        public CanBeBusy Busy
        {
            get { return canBeBusy; }
        }

        public void HandleProjectSelected(FileInfo path)
        {
            canBeBusy.BeBusyWhile(() => handleProjectSelection.HandleProjectSelected(path));
        }

        public abstract ObservableCollection<Machine> MachinesForCurrentSelection { get; }
        
        public abstract bool FileTypeFilterVisibility { get; }

        private int selectedIndex;
        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            set
            {
                selectedIndex = value;
                // Raised even when the value has not changed.
                OnPropertyChanged("SelectedIndex");
            }
        }

        protected static IEnumerable<Machine> GetMachines(IList<ProjectDescription> projects, IProjectService projectService)
        {
            // Select is deferred, so new Machine objects, each with its own
            // ExtractAuxiliaryFileFromZip, are built every time the result is enumerated.
            return projects.Select(project => new Machine(project.Name, project.Path, project.DetailInformationPath, new ExtractAuxiliaryFileFromZip()));
        }

        public bool ContextMenuEnabled
        {
            get { return contextMenuEnabled; }
            set { 
                contextMenuEnabled = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            // Copying the handler first keeps a concurrent unsubscribe from setting it to null
            // between the check and the call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
