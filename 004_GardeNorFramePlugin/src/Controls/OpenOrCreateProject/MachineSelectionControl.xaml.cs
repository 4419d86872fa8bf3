using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;
using GardeNor.Frame.Plugin.ViewModel.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using MODELMC = GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using MODELPROP = GardeNor.Frame.Plugin.ViewModel.Properties;

namespace GardeNor.Frame.Plugin.Controls.OpenOrCreateProject
{
    /// <summary>
    /// Interaction logic for MachineSelectionControl.xaml.
    /// </summary>
    public partial class MachineSelectionControl : UserControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MachineSelectionControl"/> class.
        /// </summary>
        public MachineSelectionControl()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Properties

        ///<summary>
        /// Sets the model and binds it to the IDE.
        ///</summary>
        public MODELMC.IMachineSelectionModel Model
        {
            set
            {
                // The view model wraps the given model, and becoming the DataContext is what lets
                // the XAML bindings to MachinesForCurrentSelection and the two visibility flags
                // resolve.
                this.model = new ViewSelectionModel(value);
                this.DataContext = this.model;
            }
        }
        ///<summary>
        /// The view-model of this view.
        ///</summary>
        public ViewSelectionModel ViewModel
        {
            get { return this.model; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a machine is selected.
        /// </summary>
        public event MachineSelectedDelegate MachineSelected;

        /// <summary>
        /// Occurs when the target folder for pasted projects is needed.
        /// </summary>
        public event GetPathDelegate GetPath;

        /// <summary>
        /// Occurs when the displayed machines have to be refreshed.
        /// </summary>
        public event UpdateMachinesDelegate UpdateMachines;

        #endregion

        #region Eventhandlers for events

        /// <summary>
        /// Handles the MouseDoubleClick event of the Buttons control in ThumbnailsView.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void Double_Click(object sender, MouseButtonEventArgs e)
        {
            this.OpenSelectedProject();
        }

        private void OpenSelectedProject()
        {
            // The selection of whichever view is visible is read, so a double-click or Enter opens
            // the chosen machine in both views.
            Machine item = this.selectedItem;
            if (item != null)
            {
                this.model.MachineSelectionModel.HandleProjectSelected(item.ProjectPath);
            }
        }

        /// <summary>
        /// Handles the SelectionChanged event of the Buttons control in ThumbnailsView.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void Selection_Changed(object sender, SelectionChangedEventArgs e)
        {
            // Both views share one source, so each handler acts only while its own view is
            // visible; otherwise the hidden view's selection changes would overwrite selectedItem.
            if (this.model != null && this.model.ThumbnailsViewVisibility)
            {
                ListBox listBox = sender as ListBox;
                if(listBox == null)
                {
                    return;
                }
                // A cleared selection gives null here, and subscribers receive that null.
                this.selectedItem = listBox.SelectedItem as Machine;
                if (this.MachineSelected != null)
                {
                    this.MachineSelected(this.selectedItem);
                }
            }
        }

        private void Buttons_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                this.OpenSelectedProject();
            }
        }

        /// <summary>
        /// Handles the SelectionChanged event of the ListView control in ListView.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void Selection_Changed_ListView(object sender, SelectionChangedEventArgs e)
        {
            if (this.model != null && this.model.ListViewVisibility)
            {
                ListView view = sender as ListView;
                if(view == null)
                {
                    return;
                }
                this.selectedItem = view.SelectedItem as Machine;
                if (this.MachineSelected != null)
                {
                    this.MachineSelected(this.selectedItem);
                }
            }
        }

        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;
            if (headerClicked != null)
            {
                // The padding header fills the space right of the last column and has no column,
                // so clicks on it must not sort.
                if (headerClicked.Role != GridViewColumnHeaderRole.Padding)
                {
                    ListSortDirection direction;
                    // A new column always starts ascending; clicking the same column again toggles
                    // the direction.
                    if (headerClicked != lastHeaderClicked)
                    {
                        direction = ListSortDirection.Ascending;
                    }
                    else
                    {
                        if (lastDirection == ListSortDirection.Ascending)
                        {
                            direction = ListSortDirection.Descending;
                        }
                        else
                        {
                            direction = ListSortDirection.Ascending;
                        }
                    }
                    GridViewColumn nextHeader = headerClicked.Column;
                    // The sort property is read from the column's DisplayMemberBinding path, so
                    // every sortable column needs a plain Binding there; the only column gives
                    // "Text".
                    string header= ((System.Windows.Data.Binding)nextHeader.DisplayMemberBinding).Path.Path;
                    Sort(header, direction);

                    if (direction == ListSortDirection.Ascending)
                    {
                        headerClicked.Column.HeaderTemplate =
                          Resources["HeaderTemplateArrowUp"] as DataTemplate;
                    }
                    else
                    {
                        headerClicked.Column.HeaderTemplate =
                          Resources["HeaderTemplateArrowDown"] as DataTemplate;
                    }

                    // Remove arrow from previously sorted header 
                    if (lastHeaderClicked != null && lastHeaderClicked != headerClicked)
                    {
                        lastHeaderClicked.Column.HeaderTemplate = null;
                    }

                    lastHeaderClicked = headerClicked;
                    lastDirection = direction;
                }
            }
        }

        private void Sort(string sortBy, ListSortDirection direction)
        {
            // Sorting the default view of the shared source also reorders the thumbnail tiles.
            ICollectionView dataView = CollectionViewSource.GetDefaultView(this.listView.ItemsSource);

            // Existing descriptions are cleared so only one column sorts at a time.
            dataView.SortDescriptions.Clear();
            SortDescription sd = new SortDescription(sortBy, direction);
            dataView.SortDescriptions.Add(sd);
            dataView.Refresh();
        }

        private void MenuItem_Delete_Click(object sender, RoutedEventArgs e)
        {
            Delete();
        }

        private void Delete()
        {
            // With no selection, Delete does nothing and no refresh is raised.
            if (this.selectedItem == null)
            {
                return;
            }
            this.selectedItem.ProjectPath.Delete();
            // UpdateMachines must have a subscriber; invoking it with none throws.
            this.UpdateMachines();
        }
        private void MenuItem_Copy_Click(object sender, RoutedEventArgs e)
        {
            Copy();
        }

        private void Copy()
        {
            this.selectedMachines.Clear();
            // Only the item's index in the current list goes onto the clipboard; IndexOf returns
            // -1 when nothing is selected, which Paste then rejects.
            Clipboard.SetData(DataFormats.Text, this.model.MachineSelectionModel.MachinesForCurrentSelection.IndexOf(this.selectedItem).ToString());

            // The whole current list is snapshotted so the stored index still resolves to the same
            // machine after the list is refreshed.
            foreach(Machine machine in this.model.MachineSelectionModel.MachinesForCurrentSelection)
            {
                this.selectedMachines.Add(machine);
            }
            // This flag decides whether Paste removes the source after copying.
            this.isCut = false;           
        }

        private void MenuItem_Cut_Click(object sender, RoutedEventArgs e)
        {
            Cut();            
        }

        private void Cut()
        {
            this.selectedMachines.Clear();
            Clipboard.SetData(DataFormats.Text, this.model.MachineSelectionModel.MachinesForCurrentSelection.IndexOf(this.selectedItem).ToString());

            foreach (Machine machine in this.model.MachineSelectionModel.MachinesForCurrentSelection)
            {
                this.selectedMachines.Add(machine);
            }
            this.isCut = true;
        }
        private void MenuItem_Paste_Click(object sender, RoutedEventArgs e)
        {
            Paste();
        }

        private void Paste()
        {
            // Any text on the clipboard is read, so text copied elsewhere is only accepted if it
            // parses as an index inside the snapshot.
            var item = Clipboard.GetData(DataFormats.Text) as string;

            if(item != null)
            {
                int index;
                if (!int.TryParse(item, out index) || index < 0 || index >= selectedMachines.Count)
                {
                    return;
                }
                Machine selectedMachine = selectedMachines[index];
                // Duplicates are matched by display text in the current list; pasting into the
                // folder the project came from always hits this.
                IEnumerable<Machine> query = this.model.MachineSelectionModel.MachinesForCurrentSelection.Where(m => selectedMachine.Text == m.Text);
                if (query.Count() != 0)
                {
                    MessageBox.Show(projectDuplicateMsg + "\r\n" + selectedMachine.Text, projectDuplicateTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    // GetPath must have a subscriber; the target is that folder plus the project's
                    // display text.
                    selectedMachine.ProjectPath.CopyTo(this.GetPath().FullName + "\\" + selectedMachine.Text);
                    // For a cut, the source is deleted after the copy and before the refresh, so the
                    // refreshed list no longer contains it.
                    if (this.isCut) selectedMachine.ProjectPath.Delete();
                    this.UpdateMachines();
                    // Clearing the clipboard stops a second paste of the same item.
                    Clipboard.Clear();
                }
            }
            
        }
        #endregion

        #region Private

        GridViewColumnHeader lastHeaderClicked = null;
        ListSortDirection lastDirection = ListSortDirection.Ascending;
        private ViewSelectionModel model;
        private Machine selectedItem;
        private ObservableCollection<Machine> selectedMachines = new ObservableCollection<Machine>();
        private bool isCut = false;

        #endregion

        #region Public

        /// <summary>
        /// Message shown when a pasted project already exists.
        /// </summary>
        public static readonly string projectDuplicateMsg = new Localisation.Loc("Project:Project_Duplicate_Msg").Text;

        /// <summary>
        /// Title of the duplicate project message.
        /// </summary>
        public static readonly string projectDuplicateTitle = new Localisation.Loc("Project:Project_Duplicate_WinTitle").Text;

        #endregion
    }
}
