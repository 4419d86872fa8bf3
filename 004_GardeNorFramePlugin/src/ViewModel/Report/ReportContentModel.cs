/*
 * Backs the report content control. The constructor wraps the report project in a
 * ReportProjectModel and creates six routed UI commands with localised texts. It binds each
 * command to Executed and CanExecute handlers in the control's CommandBindings, then makes itself
 * the control's DataContext. Expand, collapse and selection commands act on the whole project
 * model, while move up and move down act on the item currently selected in the control's
 * contentTree. CanExecute handlers read live state on each query, so button enabling follows the
 * project and the tree selection without extra notification.
 */
using System.Windows;
using System.Windows.Input;
using GardeNor.Frame.Plugin.Controls.Report;
using System.Collections.ObjectModel;
using GardeNor.Frame.Plugin.Domain.Report;
using GardeNor.Frame.Plugin.Localisation;

namespace GardeNor.Frame.Plugin.ViewModel.Report
{
    internal class ReportContentModel 
    {

        /// <summary>
        /// Commands are assigned once during construction. The private setters raise no change
        /// notification, so they must be set before DataContext is assigned.
        /// </summary>
        public RoutedUICommand CollapseAll { get; private set; }
        public RoutedUICommand ExpandAll { get; private set; }

        public ReportProjectModel Project { get; private set; }
        
        public RoutedUICommand MoveItemDown { get; private set; }
        public RoutedUICommand MoveItemUp { get; private set; }
       
        public RoutedUICommand SelectAll { get; private set; }
        public RoutedUICommand SelectNone { get; private set; }


        /// <summary>
        /// Returns a new one-element collection wrapping Project on every read, giving a tree
        /// binding a single root; items added to a returned collection are not kept.
        /// </summary>
        public ObservableCollection<ReportProjectModel> Projects
        {
            get { return new ObservableCollection<ReportProjectModel> { Project }; }
        }

        private readonly GardeNor.Frame.Plugin.Controls.Report.ReportContentControl reportContentControl;

        /// <summary>
        /// Field initializers run before the constructor body, so these localised texts are ready
        /// when InitialsizeTreeViewButtons creates the commands.
        /// </summary>
        private readonly string DOWN_BUTTON_TEXT = new Loc("Report:Down_btn").Text;
        private readonly string UP_BUTTON_TEXT = new Loc("Report:Up_btn").Text;
        private readonly string SELECT_ALL_BUTTON_TEXT = new Loc("Report:All_btn").Text;
        private readonly string SELECT_NONE_BUTTON_TEXT = new Loc("Report:None_btn").Text;
        private readonly string EXPAND_ALL_BUTTON_TEXT = new Loc("Report:ExpandAll_btn").Text;
        private readonly string COLLAPSE_ALL_BUTTON_TEXT = new Loc("Report:CollapseAll_btn").Text;

        /// <summary>
        /// reportContentControl must be non-null, because initialisation adds command bindings to
        /// it and sets its DataContext.
        /// </summary>
        public ReportContentModel(IReportProject reportProject, ReportContentControl reportContentControl)
        {
            this.Project = new ReportProjectModel(reportProject);
            this.reportContentControl = reportContentControl;

            Initialize();
        }

        private void Initialize()
        {
            this.InitialsizeTreeViewButtons();
        }

        private void InitialsizeTreeViewButtons()
        {
            // Every command follows the same pattern: text, name and owner type, then a
            // CommandBinding with Executed and CanExecute handlers added to the control. This lets
            // the command be handled when it routes through that control.
            this.MoveItemDown = new RoutedUICommand(DOWN_BUTTON_TEXT, "MoveItemDown", typeof(ReportContentModel));
            CommandBinding cmdMoveDownBinding = new CommandBinding(MoveItemDown);
            cmdMoveDownBinding.Executed += new ExecutedRoutedEventHandler(this.cmdMoveDownBinding_Executed);
            cmdMoveDownBinding.CanExecute += new CanExecuteRoutedEventHandler(this.cmdMoveDownBinding_CanExecute);
            this.reportContentControl.CommandBindings.Add(cmdMoveDownBinding);

            this.MoveItemUp = new RoutedUICommand(UP_BUTTON_TEXT, "MoveItemUp", typeof(ReportContentModel));
            CommandBinding cmdMoveUpBinding = new CommandBinding(MoveItemUp);
            cmdMoveUpBinding.Executed += new ExecutedRoutedEventHandler(this.cmdMoveUpBinding_Executed);
            cmdMoveUpBinding.CanExecute += new CanExecuteRoutedEventHandler(this.cmdMoveUpBinding_CanExecute);
            this.reportContentControl.CommandBindings.Add(cmdMoveUpBinding);

            this.SelectAll = new RoutedUICommand(SELECT_ALL_BUTTON_TEXT, "SelectAll", typeof(ReportContentModel));
            CommandBinding cmdSelectAllBinding = new CommandBinding(SelectAll);
            cmdSelectAllBinding.Executed += new ExecutedRoutedEventHandler(this.cmdSelectAllBinding_Executed);
            cmdSelectAllBinding.CanExecute += new CanExecuteRoutedEventHandler(this.cmdSelectAllBinding_CanExecute);
            this.reportContentControl.CommandBindings.Add(cmdSelectAllBinding);

            this.SelectNone = new RoutedUICommand(SELECT_NONE_BUTTON_TEXT, "SelectNone", typeof(ReportContentModel));
            CommandBinding cmdSelectNoneBinding = new CommandBinding(SelectNone);
            cmdSelectNoneBinding.Executed += new ExecutedRoutedEventHandler(this.cmdSelectNoneBinding_Executed);
            cmdSelectNoneBinding.CanExecute += new CanExecuteRoutedEventHandler(this.cmdSelectNoneBinding_CanExecute);
            this.reportContentControl.CommandBindings.Add(cmdSelectNoneBinding);

            this.ExpandAll = new RoutedUICommand(EXPAND_ALL_BUTTON_TEXT, "ExpandAll", typeof(ReportContentModel));
            CommandBinding cmdExpandAllBinding = new CommandBinding(ExpandAll);
            cmdExpandAllBinding.Executed += new ExecutedRoutedEventHandler(this.cmdExpandAllBinding_Executed);
            cmdExpandAllBinding.CanExecute += new CanExecuteRoutedEventHandler(this.cmdExpandAllBinding_CanExecute);
            this.reportContentControl.CommandBindings.Add(cmdExpandAllBinding);

            this.CollapseAll = new RoutedUICommand(COLLAPSE_ALL_BUTTON_TEXT, "CollapseAll", typeof(ReportContentModel));
            CommandBinding cmdCollapseAllBinding = new CommandBinding(CollapseAll);
            cmdCollapseAllBinding.Executed += new ExecutedRoutedEventHandler(this.cmdCollapseAllBinding_Executed);
            cmdCollapseAllBinding.CanExecute += new CanExecuteRoutedEventHandler(this.cmdCollapseAllBinding_CanExecute);
            this.reportContentControl.CommandBindings.Add(cmdCollapseAllBinding);

            // Set after all commands exist, so bindings to the command properties resolve to the
            // created instances.
            this.reportContentControl.DataContext = this;
        }

        void cmdCollapseAllBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Collapse all is disabled once the project reports itself completely collapsed.
            e.CanExecute = !Project.IsCompletelyCollapsed;
        }

        void cmdCollapseAllBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Project.CollapseAllChildren();
        }

        void cmdExpandAllBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Expand all is always enabled, with no check of the current expansion state.
            e.CanExecute = true;
        }

        void cmdExpandAllBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Project.ExpandAll();
        }
        
        void cmdSelectNoneBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Select none needs at least one selected item, and select all stays enabled until
            // every item is selected. So with all items selected, only select none is available.
            e.CanExecute = Project.ReportProject.AreSomeProjectItemsSelected();
        }
        void cmdSelectAllBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !Project.ReportProject.AreAllProjectItemsSelected();
        }
        void cmdSelectNoneBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Project.ReportProject.SelectNone();
        }
        void cmdSelectAllBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Project.ReportProject.SelectAll();
        }

        /// <summary>
        /// Both move down and move up need a selected project item, then defer to that item's own
        /// CanMoveDown or CanMoveUp rule.
        /// </summary>
        private bool CanMoveItemDown()
        {
            if (!this.ProjectItemIsSelected())
            {
                return false;
            }

            return GetSelectedProjectItem().CanMoveDown();
        }
        private bool CanMoveItemUp()
        {
            if (!this.ProjectItemIsSelected())
            {
                return false;
            }

            if (!GetSelectedProjectItem().CanMoveUp())
            {
                return false;
            }

            return true;
        }


        void cmdMoveDownBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanMoveItemDown();
        }

        void cmdMoveDownBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The item is read from the tree again here; the matching CanExecute keeps the command
            // disabled while no project item is selected.
            ReportProjectItemModel item = this.GetSelectedProjectItem();
            item.MoveDown();
        }

        void cmdMoveUpBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanMoveItemUp();
        }

        void cmdMoveUpBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ReportProjectItemModel item = this.GetSelectedProjectItem();
            item.MoveUp();
        }

        private bool ProjectItemIsSelected()
        {
            return (this.GetSelectedProjectItem() != null);
        }

        private ReportProjectItemModel GetSelectedProjectItem()
        {
            // The as cast yields null both when nothing is selected and when the selected node is
            // not a ReportProjectItemModel, and the move commands treat either case as no
            // selection.
            return this.reportContentControl.contentTree.SelectedItem as ReportProjectItemModel;
        }
    }
}
