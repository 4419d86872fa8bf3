using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using GardeNor.Frame.Plugin.Domain;

namespace GardeNor.Frame.Plugin.ViewModel.Report
{
	/// <summary>
	/// Node of the report content tree: wraps the project items below it as child models kept in
	/// the order of their Order value, and tracks expanded and selected state for the tree view.
	/// </summary>
	public abstract class AbstractReportModel : INotifyPropertyChanged
	{
		private readonly ObservableCollection<ReportProjectItemModel> children = new ObservableCollection<ReportProjectItemModel>();
		private bool isExpanded;
		private bool isSelected;

		public event PropertyChangedEventHandler PropertyChanged;

		public ObservableCollection<ReportProjectItemModel> Children
		{
			get { return children; }
		}

		public bool IsExpanded
		{
			get { return isExpanded; }
			set
			{
				if (isExpanded == value) return;
				isExpanded = value;
				OnPropertyChanged("IsExpanded");
			}
		}

		public bool IsSelected
		{
			get { return isSelected; }
			set
			{
				if (isSelected == value) return;
				isSelected = value;
				OnPropertyChanged("IsSelected");
			}
		}

		/// <summary>
		/// Wraps each project item in a child model, ordered by the items' Order.
		/// </summary>
		protected void AdoptChildren(ObservableCollection<IProjectItem> projectItems)
		{
			children.Clear();
			if (projectItems == null) return;
			foreach (IProjectItem item in projectItems.OrderBy(i => i.Order))
			{
				children.Add(new ReportProjectItemModel(item, this));
			}
		}

		/// <summary>
		/// Re-sorts the children after their Order values changed.
		/// </summary>
		public void RefreshChildOrder()
		{
			var sorted = children.OrderBy(c => c.DomainObject.Order).ToList();
			for (int i = 0; i < sorted.Count; i++)
			{
				int current = children.IndexOf(sorted[i]);
				if (current != i) children.Move(current, i);
			}
		}

		/// <summary>
		/// Selects the given child (after a move) and keeps this node expanded so it stays visible.
		/// </summary>
		public void MakeMeSelected(ReportProjectItemModel child)
		{
			IsExpanded = true;
			child.IsSelected = true;
		}

		protected void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
