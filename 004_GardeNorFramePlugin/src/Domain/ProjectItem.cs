/*
 * Wraps a project meta object as a report tree node that exposes its display name, its id and two
 * values stored through the report tree service: whether it is to be printed, and its position.
 * Both values are read once in the constructor and written back when the Selected or Order setter
 * changes them. Selection spreads through the tree. An unset value is taken from the parent,
 * deselecting clears the children, and selecting a node also selects its ancestors.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.ExternalFileObject;
using GardeNor.Frame.Plugin.CoDeSys.Report;

namespace GardeNor.Frame.Plugin.Domain
{
  public class ProjectItem : IProjectItem, IProjectTreeNode, INotifyPropertyChanged
  {
    private readonly IProject project;
    private readonly IMetaObject originalObject;
    private readonly IReportTreeService reportTreeService;

    private int order;
    private bool? selected;

    public event PropertyChangedEventHandler PropertyChanged;

    public ProjectItem(IProject project, IMetaObject originalObject, IReportTreeService reportTreeService)
    {
      this.project = project;
      this.originalObject = originalObject;
      this.reportTreeService = reportTreeService;
      object generic = reportTreeService.GetGenericPropertyValue(originalObject, ReportItemParameters.ToBePrintedName);
      // A missing stored flag stays null so that the Selected getter can later take it from the
      // parent.
      selected = generic != null ? Convert.ToBoolean(generic) : (bool?)null;
      object genericOrder = reportTreeService.GetGenericPropertyValue(originalObject, ReportItemParameters.PositionName);
      // -1 marks an item that has no stored position.
      order = genericOrder != null ? (int)genericOrder : -1;
      Children = new ObservableCollection<IProjectItem>();
    }

    public string Name
    {
      get
      {
        // The name is chosen in three steps: the localized display name, else the last part of an
        // external file's relative path (e.g. "docs/a.pdf" gives "a.pdf"), else the meta object's
        // own name.
        if (originalObject.Object is IHasLocalizedDisplayName)
        {
          return (originalObject.Object as IHasLocalizedDisplayName)
            .LocalizedDisplayName;
        }
        else if (originalObject.Object is IExternalFileObject)
        {
          var externalFile = new FileInfo((originalObject.Object as IExternalFileObject).FileReference.RelativePath);
          return externalFile.Name;
        }

        return originalObject.Name;
      }
    }

    public IProjectItem Parent { get; set; }
    public ObservableCollection<IProjectItem> Children { get; set; }

    public Guid Id => originalObject.ObjectGuid;

    public IProject Project => project;

    public bool Selected
    {
      get
      {
        // An unset selection comes from the parent, and a root defaults to true. The result is
        // cached in the field but is not written to the stored property.
        if (!selected.HasValue)
          selected = Parent == null || Parent.Selected;
        return selected.Value;
      }
      set
      {
        if (Selected != value)
        {
          selected = value;
          reportTreeService.SetGenericPropertyValue(originalObject, ReportItemParameters.ToBePrintedName, value);
          OnPropertyChanged("Selected");
          // Children are overwritten when deselecting, or when every child holds the opposite of
          // the new value. If the children are mixed, selecting leaves them alone.
          if (Children.All(child => child.Selected == !value) || !value)
          {
            Children.ToList().ForEach(child => child.Selected = value);
          }
          // Selecting a child switches its parent on. The parent's cascade does not run because
          // this child is already selected, so siblings keep their state. The change then climbs
          // towards the root.
          if (Parent != null && value && !Parent.Selected)
            Parent.Selected = true;
        }
      }
    }

    public int Order
    {
      get
      {
        return order;
      }
      set
      {
        if (Order != value)
        {
          order = value;
          reportTreeService.SetGenericPropertyValue(originalObject, ReportItemParameters.PositionName, value);
          OnPropertyChanged("Order");
        }
      }
    }

    private void OnPropertyChanged(string propertyName)
    {
      var handler = PropertyChanged;
      if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
    }

    public bool UnderlyingObjectIsOfType<T>()
    {
      return originalObject.Object is T;
    }

    public T GetUnderlyingObject<T>()
    {
      if (!UnderlyingObjectIsOfType<T>())
      {
        throw new ArgumentException($"Cannot cast {originalObject.Object.GetType()} to {typeof(T)}");
      }

      return (T)originalObject.Object;
    }
  }
}
