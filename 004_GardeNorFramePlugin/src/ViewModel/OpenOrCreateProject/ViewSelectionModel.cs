/*
 * Backs the project-opening screen's two selectors: a file-type filter and a choice between
 * thumbnails and list view. Localized labels fill static lists for binding, and two dictionaries
 * translate between each label and its file extension. Setting SelectedFilter raises
 * FileTypeFilter with the matching extension and saves that extension to the application settings.
 * Setting SelectedView updates the two visibility flags and saves the view's index.
 * InitializeFilter restores the saved filter into selectedFilter, and FilterMachines rebuilds a
 * target collection from a source by extension.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
  public class ViewSelectionModel : IViewSelection, INotifyPropertyChanged
  {
    private static readonly string projectFilesType = new Localisation.Loc("Project:FileType_ProjectFiles").Text;
    private static readonly string libraryFilesType = new Localisation.Loc("Project:FileType_LibraryFiles").Text;
    private static readonly string oldProjectFilesType = new Localisation.Loc("Project:FileType_OldProjectFiles").Text;
    private static readonly string oldLibraryFilesType = new Localisation.Loc("Project:FileType_OldLibraryFiles").Text;
    private static readonly string allFilesType = new Localisation.Loc("Project:FileType_AllFiles").Text;

    private static readonly string projectFilesExt = ".project";
    private static readonly string libraryFilesExt = ".library";
    private static readonly string oldProjectFilesExt = ".pro";
    private static readonly string oldLibraryFilesExt = ".lib";
    /// <summary>
    /// The all-files entry maps to an empty extension, which FilterMachines treats as no filter.
    /// </summary>
    private static readonly string allFilesExt = string.Empty;

    private static readonly IList<string> fileTypeList = new List<string> { projectFilesType, libraryFilesType, oldProjectFilesType, oldLibraryFilesType, allFilesType };

    private static readonly string thumbnails = new Localisation.Loc("Project:View_Thumbnails").Text;
    private static readonly string list = new Localisation.Loc("Project:View_List").Text;
    private static readonly IList<string> viewList = new List<string> { thumbnails, list };

    private readonly IMachineSelectionModel machineSelectionModel;
    private string selectedFilter;

    // Define a FileTypeFilter event.
    public event FileTypeFilterDelegate FileTypeFilter;

    // Dictionay with correlated strings of list Type and ext
    private readonly Dictionary<string, string> typeToExt = new Dictionary<string, string>();
    private readonly Dictionary<string, string> extToType = new Dictionary<string, string>();
    /// <summary>
    /// The saved ViewSelection is an index into viewList, so it must be 0 for thumbnails or 1 for
    /// list.
    /// </summary>
    private string selectedView = viewList[Plugin.Properties.Settings.Default.ViewSelection];
    /// <summary>
    /// These flags are static, so all instances share one pair of visibility values.
    /// </summary>
    private static bool listViewVisibility, thumbnailsViewVisibility;

    public ViewSelectionModel(IMachineSelectionModel model)
    {
      machineSelectionModel = model;

      typeToExt.Add(projectFilesType, projectFilesExt);
      typeToExt.Add(libraryFilesType, libraryFilesExt);
      typeToExt.Add(oldProjectFilesType, oldProjectFilesExt);
      typeToExt.Add(oldLibraryFilesType, oldLibraryFilesExt);
      typeToExt.Add(allFilesType, allFilesExt);

      extToType.Add(projectFilesExt, projectFilesType);
      extToType.Add(libraryFilesExt, libraryFilesType);
      extToType.Add(oldProjectFilesExt, oldProjectFilesType);
      extToType.Add(oldLibraryFilesExt, oldLibraryFilesType);
      extToType.Add(allFilesExt, allFilesType);

      // The flags are set directly here, so no PropertyChanged is raised during construction.
      listViewVisibility = selectedView == list;
      thumbnailsViewVisibility = selectedView == thumbnails;
    }

    public void InitializeFilter()
    {
      // The label is restored from the saved extension, and the saved value must be one of the
      // five extensions keyed in extToType or the indexer throws.
      selectedFilter = extToType[Plugin.Properties.Settings.Default.FileExtSelection];
    }

    #region viewModel
    public IList<string> FilterContent => fileTypeList;

    public string SelectedFilter
    {
      get
      {
        return selectedFilter;
      }
      set
      {
        // The order is store, notify bindings, raise FileTypeFilter with the extension, then
        // persist it; for example, picking the library label raises FileTypeFilter(".library") and
        // saves ".library".
        selectedFilter = value;
        OnPropertyChanged("SelectedFilter");
        if(typeToExt.ContainsKey(value))
        {
          FileTypeFilter(typeToExt[value]);
        }
        Plugin.Properties.Settings.Default.FileExtSelection = typeToExt[value];
      }
    }

    public IMachineSelectionModel MachineSelectionModel => machineSelectionModel;

    public bool FileTypeFilterVisibility => machineSelectionModel.FileTypeFilterVisibility;

    public static void FilterMachines(ObservableCollection<Machine> machines, ObservableCollection<Machine> filteredMachines, string fileType)
    {
      IEnumerable<Machine> filteredResult;

      // An empty fileType is the all-files case and copies every machine. Otherwise each project
      // path's extension is lower-cased and compared exactly, so fileType must be lower case:
      // ".pro" matches "Plant.PRO" but not "Plant.project".
      if (!fileType.Equals(string.Empty))
      {
        filteredResult = machines.Select(machine => machine).Where(machine => machine.ProjectPath.Extension.ToLower().Equals(fileType));
      }
      else
      {
        filteredResult = machines.AsEnumerable();
      }

      // The target collection is cleared and refilled in place rather than replaced, so anything
      // bound to that instance sees the new contents.
      filteredMachines.Clear();

      foreach (Machine filteredItem in filteredResult)
      {
        filteredMachines.Add(filteredItem);
      }
    }

    public IList<string> ViewContent => viewList;

    public string SelectedView
    {
      get
      {
        return selectedView;
      }

      set
      {
        selectedView = value;
        // The visibility flags are updated before the SelectedView change is announced.
        UpdateViews(selectedView);
        OnPropertyChanged("SelectedView");
        // A value not in viewList (null while the bound selector resets) keeps the saved index.
        int viewIndex = viewList.IndexOf(value);
        if (viewIndex >= 0)
        {
          Plugin.Properties.Settings.Default.ViewSelection = viewIndex;
        }
      }
    }

    public bool ListViewVisibility
    {
      get
      {
        return listViewVisibility;
      }
      set
      {
        listViewVisibility = value;
        OnPropertyChanged("ListViewVisibility");
      }
    }

    public bool ThumbnailsViewVisibility
    {
      get
      {
        return thumbnailsViewVisibility;
      }
      set
      {
        thumbnailsViewVisibility = value;
        OnPropertyChanged("ThumbnailsViewVisibility");
      }
    }

    public void UpdateViews(string selectedView)
    {
      // Both flags go through their property setters, so each raises its own PropertyChanged, and
      // a value matching neither label hides both views.
      ListViewVisibility = (selectedView == list);
      ThumbnailsViewVisibility = (selectedView == thumbnails);
    }     
    #endregion

    #region INotifyPropertyChanged Members

    protected void OnPropertyChanged(string name)
    {
      // Copying the handler to a local keeps the null check and the call on the same delegate even
      // if a subscriber detaches in between.
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(name));
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    #endregion
  }
}
