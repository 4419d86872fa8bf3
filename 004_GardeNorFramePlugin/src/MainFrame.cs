/*
 * Lays out WPF controls in a host made of four panels (left, center, right, top center) and a
 * grid. Each Show method empties its panel by hiding and removing what it held, adds the new
 * control, makes it visible and remembers it as that slot's current control. Grid controls are
 * tracked separately and are only ever hidden, not removed. The right-panel flag and two
 * bottom-panel flags raise change notifications for binding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.Util;

namespace GardeNor.Frame.Plugin
{
  public class MainFrame : IMainFrame, ILayoutModel, INotifyPropertyChanged
  {
    /// <summary>
    /// These are the panels that HideAll clears and that Remove searches for a control's parent.
    /// The grid is not among them.
    /// </summary>
    private readonly Panel[] allHideAblePanels;
    private readonly Panel center; 
    private readonly Panel left; 
    private readonly Panel right;
    private readonly Grid theGrid;
    private readonly Panel topCenter;

    private readonly List<Control> allControls = new List<Control>();
    /// <summary>
    /// Holds every element passed to ShowInGrid, in call order. Entries are never removed, so
    /// HideAllInGrid reaches all of them.
    /// </summary>
    private readonly List<UIElement> trackControlsAddedToGrid = new List<UIElement>();

    private Control leftControl;
    private Control rightControl;
    private Control centerControl;
    private Control topCenterControl;
    private bool isRightHandPanelVisible = true;
    private bool isBottomPanelExpanded = true;
    private bool isBottomPanelExpandable = true;

    public MainFrame(Panel left, Panel center, Panel right, Panel topCenter, Grid theGrid)
    {
      this.center = center;
      this.right = right;
      this.topCenter = topCenter;
      this.theGrid = theGrid;
      this.left = left;
      allHideAblePanels = new [] { this.left, this.center, this.right, this.topCenter };
    }

    public bool IsRightHandPanelVisible
    {
      get => isRightHandPanelVisible;
      set
      {
        isRightHandPanelVisible = value;
        OnPropertyChanged("IsRightHandPanelVisible");
      }
    }

    public bool IsBottomPanelExpanded
    {
      // The expanded state only counts while the panel is expandable. The stored flag is kept so
      // that it returns when expandability does, and no notification is raised while the effective
      // value stays false.
      get => isBottomPanelExpanded && isBottomPanelExpandable;
      set
      {
        if (value == isBottomPanelExpanded) return;
        
        isBottomPanelExpanded = value;
        if (isBottomPanelExpandable) 
          OnPropertyChanged("IsBottomPanelExpanded");
      }
    }

    public bool IsBottomPanelExpandable
    {
      get => isBottomPanelExpandable;
      set
      {
        if (value == isBottomPanelExpandable) return;
        
        isBottomPanelExpandable = value;
        OnPropertyChanged("IsBottomPanelExpandable");
        // The effective expanded value changes only if the stored flag is true. For example,
        // expanded true with expandable going from true to false turns the getter from true to
        // false.
        if (isBottomPanelExpanded)
          OnPropertyChanged("IsBottomPanelExpanded");
      }
    }

    public void ShowCenter(Control control)
    {
      Show(center, control);
      centerControl = control;
    }

    public void ShowRight(Control control)
    {
      Show(right, control);
      rightControl = control;
    }

    public void ShowLeft(Control control)
    {
      Show(left, control);
      leftControl = control;
    }

    /// <summary>
    /// Refills one shared list on each read in the order left, right, center, top center, with null
    /// for any slot never shown. A list returned earlier is rewritten by the next read, and HideAll
    /// leaves these slots unchanged.
    /// </summary>
    public List<Control> CurrentControls
    {
      get
      {
        allControls.Clear();
        allControls.Add(leftControl);
        allControls.Add(rightControl);
        allControls.Add(centerControl);
        allControls.Add(topCenterControl);
        return allControls;
      }
    }

    public void ShowTopCenter(Control control)
    {
      Show(topCenter, control);
      topCenterControl = control;
    }

    public void HideAll()
    {
      allHideAblePanels.ToList().ForEach(panel => Hide(panel, panel.Children));
    }

    /// <summary>
    /// The control is added collapsed if it is not already a grid child, placed through the grid's
    /// attached column, row and span properties, and then shown. Calling this twice adds the
    /// control to the tracking list twice.
    /// </summary>
    public void ShowInGrid(UIElement control, int column, int row, int columnSpan, int rowSpan)
    {
      trackControlsAddedToGrid.Add(control);
      Associate(theGrid.Children, control);
      Grid.SetColumn(control, column);
      Grid.SetRow(control, row);
      Grid.SetColumnSpan(control, columnSpan);
      Grid.SetRowSpan(control, rowSpan);
      control.Visibility = Visibility.Visible;
    }

    public void HideAllInGrid()
    {
      trackControlsAddedToGrid.ForEach(control => control.Visibility = Visibility.Hidden);
    }

    public void Remove(Control control)
    {
      control.Visibility = Visibility.Hidden;
      // Only a control whose direct parent is one of the four panels is detached. Any other
      // control is just hidden.
      var panels = allHideAblePanels.Where(panel => panel.Equals(control.Parent));
      var firstOrDefault = panels.FirstOrDefault();
      if (firstOrDefault != null)
      {
        firstOrDefault.Children.Remove(control);
      }
    }

    private void OnPropertyChanged(string name)
    {
      var handler = PropertyChanged;
      if (handler != null) handler(this, new PropertyChangedEventArgs(name));
    }

    private static void Show(Panel position, UIElement control)
    {
      // Clearing first keeps one control per panel. If the same control was already there, it is
      // removed and then added again by Associate.
      Hide(position, position.Children);
      Associate(position, control);
      control.Visibility = Visibility.Visible;
    }
    
    private static void SetVisibility(UIElementCollection uiElements, Visibility collapsed)
    {
      foreach (UIElement element in uiElements)
      {
        element.Visibility = collapsed;
      }
    }

    private static void Associate(Panel wpfControl, UIElement hostee)
    {
      var children = wpfControl.Children;
      Associate(children, hostee);
    }

    private static void Associate(UIElementCollection children, UIElement hostee)
    {
      // A reference check stops an element from being added twice. A new element is added
      // collapsed, so it stays invisible until the caller sets its visibility.
      var contains = children.ToList().Any(control => ReferenceEquals(control, hostee));
      if (!contains)
      {
        hostee.Visibility = Visibility.Collapsed;
        children.Add(hostee);
      }
    }

    private static void Hide(Panel parent, UIElementCollection uiElements)
    {
      SetVisibility(uiElements, Visibility.Hidden);
      RemoveChildren(parent);
    }

    private static void RemoveChildren(Panel parent)
    {
      parent.Children.RemoveRange(0, parent.Children.Count);
    }

    /// <summary>
    /// Joins the elements of several collections into one new list, keeping their order.
    /// </summary>
    public static List<UIElement> Flatten(IEnumerable<UIElementCollection> collection)
    {
      var allUiElements = new List<UIElement>();
      foreach (var elementCollection in collection)
      {
        allUiElements.AddRange(elementCollection.ToList());
      }
      return allUiElements;
    }

    public event PropertyChangedEventHandler PropertyChanged;
  }
}
