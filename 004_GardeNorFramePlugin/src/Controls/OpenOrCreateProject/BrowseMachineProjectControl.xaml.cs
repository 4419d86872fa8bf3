/*
 * Shows a folder browser with two trees, one holding a root node for each local drive and one
 * holding a single root for a typed network path, and keeps the model's SelectedPath in step with
 * the selected node. Nodes load their children lazily: each new node gets a placeholder child, and
 * expanding it calls checkTreeNodeStructure, which lists the folder on disk and adds or removes
 * child nodes to match. On opening, OpenSelectedPathAndSelectNodeInTreeView walks the model's
 * stored path segment by segment, expanding each matching node so its children load before the
 * next segment is searched. Selecting a node re-syncs every ancestor with disk, rebuilds its full
 * path from headers and tags, and writes it to the model.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;
using System.Windows.Media;
using System.Windows.Input;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.Logging;
using GardeNor.Frame.Plugin.Util;

namespace GardeNor.Frame.Plugin.Controls.OpenOrCreateProject
{
    /// <summary>
    /// Interaction logic for BrowseMachineProjectControl.xaml
    /// </summary>
    public partial class BrowseMachineProjectControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Null placeholder child added to unexpanded nodes so they can be expanded.
        /// checkTreeNodeStructure removes it when it is the only child.
        /// </summary>
        private const object DUMMY_NODE = null;
        private readonly BrowseMachineProjectModel browseMachineProjectModel;
        private bool initialised;
        /// <summary>
        /// Copy of the model's path, taken each time OpenSelectedPathAndSelectNodeInTreeView runs.
        /// OnRender writes it back to the model once.
        /// </summary>
        public string SelectedPath { get; set; }

        public BrowseMachineProjectControl(BrowseMachineProjectModel browseMachineProjectModel)
        {
            this.browseMachineProjectModel = browseMachineProjectModel;
            // InitializeComponent must run before InitialiseTreeview, because that method fills
            // FoldersItemTreeView, which XAML creates.
            InitializeComponent();
            InitialiseTreeview();
            // Only the scrollbar element binds against this control; the rest of the view keeps
            // its inherited DataContext.
            NetworkTreeViewScrollbar.DataContext = this;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Runs on the first render that finds a selected node, and only once because of the
            // initialised flag. Focusing the node has to wait for rendering, and the model's path
            // is then replaced with the copy taken when the tree was opened.
            if (!initialised && FoldersItemTreeView.SelectedItem as TreeViewItem != null)
            {                
                ((TreeViewItem)FoldersItemTreeView.SelectedItem).Focus();

                /* CODESYS send the default path with "\\" at end. In this case the project is not found.
                 * Overwritting the default path in model
                 */
                browseMachineProjectModel.SelectedPath = SelectedPath; 
                initialised = true;
            }
        }

        /// <summary>
        /// Adds one root per drive. The drive's root name goes in Tag because GetTreeViewItemPath
        /// uses the root's Tag as the start of every path. The method ends by re-opening the
        /// model's path.
        /// </summary>
        private void InitialiseTreeview()
        {
            string drivename;

            // Always ask the system for the drives, otherwise the changes will not be displayed
            DriveInfo[] localDrives = DriveInfo.GetDrives();
            foreach (DriveInfo drive in localDrives)
            {
                drivename = browseMachineProjectModel.GetDriveName(drive);

                TreeViewItem item = new TreeViewItem
                                        {
                                            Header = drivename,
                                            Tag = drive.Name,
                                            FontWeight = FontWeights.Normal
                                        };

                // With the placeholder in place, the first expansion triggers folder_Expanded,
                // which loads the real subfolders.
                item.Items.Add(DUMMY_NODE);
                item.Expanded += new RoutedEventHandler(folder_Expanded);
                FoldersItemTreeView.Items.Add(item);
            }

            OpenSelectedPathAndSelectNodeInTreeView(FoldersItemTreeView);
        }

        /// <summary>
        /// Splits the model path and matches it against the tree one segment at a time, comparing
        /// case-insensitively. Example: "C:\Projects\Machine" gives ["C:", "Projects", "Machine"],
        /// and the first entry becomes "C:\" so it can match a drive root's path. A trailing
        /// separator leaves an empty last segment: "C:\" gives ["C:", ""].
        /// </summary>
        private void OpenSelectedPathAndSelectNodeInTreeView(ItemsControl treeView)
        {
            string selectedPath = browseMachineProjectModel.SelectedPath;
            SelectedPath = selectedPath;
            if (selectedPath == null || selectedPath.Equals(String.Empty))          
                return;
            
            string[] selectedPaths = selectedPath.Split(Path.DirectorySeparatorChar);    
            if(selectedPaths.Length <= 0)          
                return;

            try
            {
                //for local paths (not network)
                selectedPaths[0] +=  Path.DirectorySeparatorChar;

                TreeViewItem foundTreeViewItem = null;

                int i = 0;
                foreach (TreeViewItem treeViewItem in treeView.Items)
                {
                    if (treeViewItem == null)
                        continue;

                    // A root's path is its Tag, so the comparison here is against the drive name.
                    // The root is selected immediately only when there are exactly two segments,
                    // as in the "C:\" case above, where the empty second segment matches no child.
                    if (GetTreeViewItemPath(treeViewItem).ToUpper().Equals(selectedPaths[i].ToUpper()))
                    {
                        // Setting IsExpanded raises Expanded, which fills the node's children from
                        // disk. The loop below relies on that to search them.
                        treeViewItem.IsExpanded = true;
                        foundTreeViewItem = treeViewItem;
                        treeViewItem.IsSelected = selectedPaths.Length == 2;
                        i++;
                        break;
                    }
                }
     
                if (foundTreeViewItem == null)
                    return;

                // Descends one level per pass. When a segment has no matching child, the deepest
                // node found is selected and the walk stops. When every segment matches, the last
                // node is selected and the loop ends on its count.
                while (selectedPaths.Length > i)
                {
                    TreeViewItem parentTreeViewItem =  null;
                    foreach (TreeViewItem treeViewItem in foundTreeViewItem.Items)
                    {
                        if (treeViewItem == null)
                            continue;

                        if (  treeViewItem.Header.ToString().ToUpper().
                            Equals(selectedPaths[i].ToUpper())
                            ||  (i == 0 && treeViewItem.Header.ToString().ToUpper().Contains(selectedPaths[i].ToUpper())) ) 
                        {
                            parentTreeViewItem = foundTreeViewItem;
                            treeViewItem.IsExpanded = true;
                            foundTreeViewItem = treeViewItem;
                            i++;
                            if (i == selectedPaths.Length)
                            {
                                treeViewItem.IsSelected = true;
                            }
                            break;
                        }
                    }
                    
                    if (parentTreeViewItem == null)
                    {
                        foundTreeViewItem.IsSelected = true;
                        break;
                    }
                }

               
                
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                // On any failure the stored path is cleared, so the model is not left holding a
                // path that could not be shown.
                browseMachineProjectModel.SelectedPath = String.Empty;
            }
        }
        
        /// <summary>
        /// Returns the full paths of the subfolders. Any of the caught errors is logged and shown
        /// to the user, and an empty array is returned. DirectoryNotFound and PathTooLong derive
        /// from IOException, and ArgumentNull derives from ArgumentException, so the specific
        /// catches must stay before the general ones or they would never run.
        /// </summary>
        private String[] getDirectoriesInPath(String path)
        {
            try
            {
                return Directory.GetDirectories(path);
            }
            catch (DirectoryNotFoundException dnfe)
            {
                Log.Error(dnfe);
                    UserMessage.PromptError(new Loc("Project:DirectoryNotFound_Msg").Text);
            }
            catch (UnauthorizedAccessException uae)
            {
                Log.Error(uae);
                    UserMessage.PromptError(new Loc("Project:AccessToDirectoryDenied_Msg").Text);
            }
            catch (ArgumentNullException ane)
            {
                Log.Error(ane);
                    UserMessage.PromptError(new Loc("Project:DirectoryNotFound_Msg").Text);
            }
            catch (ArgumentException ae)
            {
                Log.Error(ae);
                    UserMessage.PromptError(new Loc("Project:DirectoryNotFound_Msg").Text + "\n" + ae.Message);
            }
            catch (PathTooLongException ptle)
            {
                Log.Error(ptle);
                UserMessage.PromptError( ptle.Message);
            }
            catch (IOException ioe)
            {
                Log.Error(ioe);
                UserMessage.PromptError(new Loc("Project:DirectoryNotFound_Msg").Text);
            }
            return new string[] {  /* no directories found */ };
        }

        /// <summary>
        /// Called when a treeViewItem expanded to get all the child folders
        /// </summary>
        private void folder_Expanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = (TreeViewItem) sender;
            checkTreeNodeStructure(item);
        }

        /// <summary>
        /// Makes the node's children match the folders now on disk, and returns whether the folder
        /// has any subfolders. Example: children A and B, disk holds B and C. A is removed, B is
        /// kept and dropped from the pending list, and C is added. Tags are compared with exact
        /// string matching.
        /// </summary>
        private  bool checkTreeNodeStructure(TreeViewItem item)
        {
            String[] subdirectoryEntries = getDirectoriesInPath((string)item.Tag);
            StringCollection newSubFolders = new StringCollection();
            List<TreeViewItem> removedItems = new List<TreeViewItem>();

            newSubFolders.AddRange(subdirectoryEntries);

            if (item.Items.Count == 1 && item.Items[0] == DUMMY_NODE)
                item.Items.Clear();

            foreach (var currentItem in item.Items)
            {
                TreeViewItem subitem = (TreeViewItem) currentItem;
                if (newSubFolders.Count == 0)
                {
                    removedItems.Add(subitem);
                }
                else
                {
                    if (!newSubFolders.Contains((string)subitem.Tag))
                        removedItems.Add(subitem);
                    // Removing each matched tag leaves only the folders that have no node yet,
                    // which the last loop then adds.
                    newSubFolders.Remove((string) subitem.Tag);
                }
            }

            // Removals are gathered first and applied here so that Items is not changed while the
            // loop above is enumerating it.
            foreach (var removedItem in removedItems)
            {
                TreeViewItem subitem=removedItem;
                if(subitem!=null)
                    item.Items.Remove(subitem);
            }

            foreach (String subdir in newSubFolders)
            {
                var newItem = new TreeViewItem();
                // The header is the text after the last separator, so "C:\Projects\Machine" shows
                // as "Machine". The Tag keeps the full path.
                newItem.Header = subdir.Substring(subdir.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                newItem.Tag = subdir;
                newItem.Items.Add(DUMMY_NODE);
                newItem.Expanded += folder_Expanded;
                item.Items.Add(newItem);
            }
            return subdirectoryEntries.Length != 0;
        }

        
        /// <summary>
        /// Checks contents of selected item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void foldersItem_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                // The model selection is cleared first, so if verification throws the model holds
                // no stale path.
                browseMachineProjectModel.ClearSelection();
                var treeView = (TreeView)sender;
                var selectedItem = (TreeViewItem)treeView.SelectedItem;
                if (selectedItem != null)
                    VerifyPathAndSetInModel(selectedItem);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                UserMessage.PromptError(ex.Message);
            }
        }

        private void VerifyPathAndSetInModel(TreeViewItem selectedItem)
        {
            // Re-syncs the whole chain from the root down to this node with disk before its path
            // is read.
            verifyPathToNode(selectedItem);
            string path  = GetTreeViewItemPath(selectedItem);  

            browseMachineProjectModel.SelectedPath = path; // Raise the event
        }

        /// <summary>
        /// Walks up to the root, putting each header in front of the path with a separator. Example
        /// with network root "\\srv\share" and child "Sub": pass one gives "Sub", pass two gives
        /// "\\srv\share\Sub". At the root, the header is replaced by its Tag. A header that
        /// contains a separator but does not start with one, such as "C:\", gets no extra
        /// separator, which avoids "C:\\".
        /// </summary>
        private static string GetTreeViewItemPath(TreeViewItem item)
        {
            if (item == null)
                return String.Empty;

            //Get path from every parent and get "" empty from root drive
            string path = ""; 
            string header;
            string parent = "";

            while (true)
            {
                header = item.Header.ToString();
                if (header.Contains(Path.DirectorySeparatorChar.ToString()) && !header.StartsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    parent = "";
                }
                path = header + parent + path;

                if (item.Parent.GetType().Equals(typeof(TreeView)))
                {
                    path = path.Replace(header, (string)item.Tag);
                    break;
                }
                item = (TreeViewItem)item.Parent;
                parent = Path.DirectorySeparatorChar.ToString();
            }
            return path;
        }

        /// <summary>
        /// Scrolls by the system's lines-per-notch setting, upward for positive Delta and downward
        /// for negative Delta. When Delta is zero, nothing moves.
        /// </summary>
        private void foldersItem_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            //Scrolls treeviewitself. Problem: affects selectedItem!!
            int i = 0;
            do
            {
                if (e.Delta > 0)
                    TreeViewScrollbar.LineUp();
                if (e.Delta < 0)
                    TreeViewScrollbar.LineDown();
                i++;
            } while (i < SystemParameters.WheelScrollLines);
            e.Handled = true; //IMPORTANT!  
                              // If I don't set handled = true, selectedItem changed. Because of the re-rendering when scroll after bubbling...
        }


        /// <summary>
        /// Recurses to the topmost TreeViewItem first, then re-syncs each level on the way back
        /// down. The result is false as soon as any level has no subfolders, so a leaf folder
        /// returns false, and the callers shown here ignore the result.
        /// </summary>
        private bool verifyPathToNode(TreeViewItem item)
        {
            if (item == null)
                return false;

            bool parentOk = true;
            if (item.Parent != null && item.Parent  is TreeViewItem && item.Parent != FoldersItemTreeView)
            {

                parentOk = verifyPathToNode((TreeViewItem)item.Parent);

            }

            return parentOk ? checkTreeNodeStructure(item) : false;
        }

        /// <summary>
        /// Interface function
        /// </summary>
        public void StartWithLastSelectedPath()
        {
            //Check if drive or network
            if (SpecialPaths.IsOnLocalDrive(browseMachineProjectModel.SelectedPath))
            {
                // The local branch selects the node, re-syncs its ancestors with disk, and then
                // opens the local expander.
                OpenSelectedPathAndSelectNodeInTreeView(FoldersItemTreeView);
                TreeViewItem currentSelectedItem = (TreeViewItem)FoldersItemTreeView.SelectedItem;
                verifyPathToNode(currentSelectedItem);
                ExpandLocalDrive();
            }
            else
            {
                // The network branch first builds a one-root tree from the stored path, then tries
                // to select the matching node inside it.
                NetworkPathTextBox.Text = browseMachineProjectModel.SelectedPath;
                FillNetworkTreeView();
                OpenSelectedPathAndSelectNodeInTreeView(NetworkTreeView);
                BrowseRemoteDriveExpander.IsExpanded = true;
            }

        }

        private void NetworkPathTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key.Equals(Key.Return))
            {
                FillNetworkTreeView();
            }
        }

        /// <summary>
        /// Rebuilds the network tree from the text box. An existing path becomes a single root that
        /// is selected and expanded, which loads its children.
        /// </summary>
        private void FillNetworkTreeView()
        {
            browseMachineProjectModel.ClearSelection();
            if (NetworkTreeView != null)
                NetworkTreeView.Items.Clear();
            string path = NetworkPathTextBox.Text;

            // Check validity of path
            if (Directory.Exists(path))
            {
                TreeViewItem newItem = AddTreeViewItemWithPathToTree(path, NetworkTreeView);
                newItem.IsSelected = true;
                newItem.IsExpanded = true;
            }
            else
            {
                // The result is discarded. The call is made only so the user sees the reason the
                // path could not be read.
                getDirectoriesInPath(path);
            }
            
            // Notifies listeners that IsNetworkTreeEmpty may have changed, because the tree was
            // cleared and possibly refilled.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("IsNetworkTreeEmpty"));
            }

        }

        /// <summary>
        /// Creates a root whose header and tag are both the full path, so GetTreeViewItemPath
        /// returns paths under it unchanged. Like the other nodes, it starts with the placeholder
        /// child.
        /// </summary>
        private TreeViewItem AddTreeViewItemWithPathToTree(string path, ItemsControl treeview)
        {
            //There is a path to a folder!
            TreeViewItem newItem = new TreeViewItem
            {
                Header = path,
                Tag = path,
                FontWeight = FontWeights.Normal
            };

            newItem.Items.Add(DUMMY_NODE);
            newItem.Expanded += folder_Expanded;
            treeview.Items.Add(newItem);
            return newItem;
        }

        private void SearchNetworkPath_Click(object sender, RoutedEventArgs e)
        {
            FillNetworkTreeView();
        }

        #region Interface functions
        /// <summary>
        /// Empties the network input and tree, and raises the emptiness notification only when the
        /// tree exists.
        /// </summary>
        public void CleanUp()
        {
            if (NetworkPathTextBox != null)
                NetworkPathTextBox.Clear();
            if (NetworkTreeView != null)
            {
                NetworkTreeView.Items.Clear();
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsNetworkTreeEmpty"));
                }
            }
        }

        /// <summary>
        /// Returns true when the network tree has not been created yet or holds no items.
        /// </summary>
        public bool IsNetworkTreeEmpty
        {
            get
            {
                if(NetworkTreeView != null)
                {
                    if(NetworkTreeView.Items.Count > 0)
                        return false;
                }

                return true;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Uses the expander's name to pick its tree, so that whenever a panel opens the model
        /// follows that tree's current selection. With no selection, the model is left cleared.
        /// </summary>
        private void Expander_OnExpanded(object sender, RoutedEventArgs e)
        {
            Expander expander = sender as Expander;
            if(expander != null && NetworkTreeView != null && FoldersItemTreeView != null)
            {
                var correspondingTreeControl = expander.Name == BrowseRemoteDriveExpander.Name  ? NetworkTreeView : FoldersItemTreeView;

                browseMachineProjectModel.ClearSelection();
                if (correspondingTreeControl.HasItems)
                {
                    TreeViewItem selectedItem = correspondingTreeControl.SelectedItem as TreeViewItem;
                    if (selectedItem != null)
                    {
                        VerifyPathAndSetInModel(selectedItem);
                    }
                    else
                    {
                        browseMachineProjectModel.ClearSelection();
                    }
                }
            }
        }

        public void ExpandLocalDrive()
        {
            BrowseLocalDriveExpander.IsExpanded = true;
        }

        /// <summary>
        /// Drops every drive node and rebuilds them, so drives added or removed since the last
        /// build appear. The stored path is then re-opened.
        /// </summary>
        public void RefreshTreeView()
        {
            FoldersItemTreeView.Items.Clear();
            InitialiseTreeview();
        }

        /// <summary>
        /// Write-only. True shows the wait cursor across the whole application, and false restores
        /// the normal cursor.
        /// </summary>
        public bool IsBusy
        {
            set
            {
                Mouse.OverrideCursor = value ? Cursors.Wait : null;
            }
        }

        #endregion
    }
}
