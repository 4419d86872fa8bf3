/*
 * Report tree node that wraps a project item and moves it up or down among its parent's children.
 * It does this by swapping Order values with a neighbour, then asking the parent to re-sort and
 * select it. Order is used as an index into parent.Children, so it must match the child's
 * position.
 */
using System;
using System.Linq;
using GardeNor.Frame.Plugin.Domain;

namespace GardeNor.Frame.Plugin.ViewModel.Report
{
	public class ReportProjectItemModel : AbstractReportModel
	{
		private readonly IProjectItem projectItem;
		private readonly AbstractReportModel parent;
		
		public ReportProjectItemModel(IProjectItem projectItem, AbstractReportModel parent)
		{
			this.parent = parent;
			this.projectItem = projectItem;
			AdoptChildren(projectItem.Children);
		}
		
		public IProjectItem DomainObject
		{
			get{
				return this.projectItem;
			}
		}
		
		#region IDragAndDropSource Members

		public bool CanMoveDown()
		{
			// With three siblings, orders 0 and 1 can move down and order 2 cannot.
			return DomainObject.Order < parent.Children.Count - 1;
		}

		#endregion
		
		#region ISortable Members

		public bool CanMoveUp()
		{
			return DomainObject.Order > 0;
		}

		public void MoveUp()
		{
			if (!CanMoveUp())
			{
				throw new InvalidOperationException("cannot move topmost item up");
			}
			
			SwapMyOrderWith(parent.Children[DomainObject.Order - 1]);
		}

		public void MoveDown()
		{
			if (!CanMoveDown())
			{
				throw new InvalidOperationException("cannot move downmost item down");
			}
			SwapMyOrderWith(parent.Children[DomainObject.Order + 1]);
		}

		#endregion
		
		/// <summary>
		/// Only the two Order values are swapped, and the parent's RefreshChildOrder puts the list
		/// in the new order before this node is selected again.
		/// </summary>
		private void SwapMyOrderWith(ReportProjectItemModel other)
		{
			int tmp = DomainObject.Order;
			DomainObject.Order = other.DomainObject.Order;
			other.DomainObject.Order = tmp;
			RefreshAfterMove();
		}

		private void RefreshAfterMove()
		{
			this.parent.RefreshChildOrder();
			this.parent.MakeMeSelected(this);
		}
	}
}
