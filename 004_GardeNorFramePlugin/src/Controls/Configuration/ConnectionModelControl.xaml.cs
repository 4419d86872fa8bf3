/*
 * Draws one connection between two device ports and keeps its size in step with the
 * ConnectionModel it is given. Assigning Model subscribes to both ports' PropertyChanged events
 * and makes the model the DataContext. Once the control is loaded, any port Position change asks
 * the model to reroute and copies its new Width and Height. Context-menu commands find the
 * enclosing MachineConfigurationControl by walking up the visual tree and hand removal, parameter
 * editing and consistency checks to it. A nested automation peer lets UI Automation clients select
 * the connection and open or close its context menu.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using System.ComponentModel;
using System.Windows.Automation.Provider;
using System.Windows.Automation;

namespace GardeNor.Frame.Plugin.Controls.Configuration
{
    /// <summary>
    /// Interaction logic for ConnectionModelControl.xaml
    /// </summary>
    public partial class ConnectionModelControl : UserControl
    {
        #region Member

        /// <summary>
        /// Changes go through OnModelPropertyChanged, which wires the new model's port events; the
        /// default is null, so nothing is wired until a model is assigned.
        /// </summary>
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof(ConnectionModel), typeof(ConnectionModelControl),
            new UIPropertyMetadata(null, OnModelPropertyChanged));

        #endregion

        #region Constructor

        public ConnectionModelControl()
        {
            this.InitializeComponent();
            this.Unloaded += this.UserControl_Unloaded;
        }

        #endregion

        #region Properties

        public ConnectionModel Model
        {
            get { return (ConnectionModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        #endregion

        #region EventHandler

        void ConnectionPort_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Position changes matter, and only after loading; before that,
            // UserControl_Loaded performs the first routing pass.
            if (e.PropertyName.Equals("Position") && this.IsLoaded)
            {
                this.InvalidateRouting();
            }
        }

        #endregion

        #region Methods
        private void InvalidateRouting()
        {
            // The size is read only after the trigger call, so the control takes whatever Width
            // and Height the model holds once routing has been invalidated.
            this.Model.TriggerInvalidateRouting();
            this.Width = this.Model.Width;
            this.Height = this.Model.Height;
        }

        public void RegisterForEvents(ConnectionModel model)
        {
			// Both ends are watched because moving either port changes the path between them.
			model.StartConnectionPort.PropertyChanged += this.ConnectionPort_PropertyChanged;
			model.EndConnectionPort.PropertyChanged += this.ConnectionPort_PropertyChanged;
			this.DataContext = model;
        }

        private void UnregisterForEvents(ConnectionModel model)
        {
            model.StartConnectionPort.PropertyChanged -= this.ConnectionPort_PropertyChanged;
            model.EndConnectionPort.PropertyChanged -= this.ConnectionPort_PropertyChanged;
        }

        private static void OnModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConnectionModelControl control = d as ConnectionModelControl;

            if (control != null)
            {
                if (e.OldValue != null)
                    control.UnregisterForEvents(e.OldValue as ConnectionModel);
                // A null new value, such as clearing Model, leaves the DataContext as it is.
                if (e.NewValue != null)
                    control.RegisterForEvents(e.NewValue as ConnectionModel);
            }
		}

		public MachineConfigurationControl GetMachineConfigurationControl(DependencyObject element)
		{
			// Walks parents with VisualTreeHelper until a MachineConfigurationControl is met;
			// returns null when the element has no such ancestor.
			while (element != null && !(element is MachineConfigurationControl))
			{
				element = System.Windows.Media.VisualTreeHelper.GetParent(element);
			}

			return element as MachineConfigurationControl;
		}
        #endregion

        #region EventHandlers

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
			this.GetMachineConfigurationControl(this).RemoveConnectionModelFromConfiguration(this.Model);
			// Removal comes first, then the static trigger reroutes all connections when idle, so
			// the remaining links are routed against a configuration that no longer holds this
			// one.
			MachineConfigurationControl.TriggerSupressRoutingAndRerouteAllWhenIdle();
        }

        private void EditParameters_Click(object sender, RoutedEventArgs e)
        {
            this.GetMachineConfigurationControl(this).EditConnectionModelParameters(this.Model);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Model != null)
            {
                this.UnregisterForEvents(this.Model);
                this.RegisterForEvents(this.Model);
            }
            this.InvalidateRouting();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.Model != null)
                this.UnregisterForEvents(this.Model);
        }

        private void ConnectionPath_LayoutUpdated(object sender, System.EventArgs e)
        {
        }
        #endregion

        #region UI Automation
        /// <summary>
        /// Creates <see cref="ConnectionModelControlAutomationPeer"/> for use by the automation infrastructure.
        /// </summary>
        /// <returns>automation peer object</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ConnectionModelControlAutomationPeer(this);
        }

		#region ConnectionModelControlAutomationPeer class
		internal class ConnectionModelControlAutomationPeer : UserControlAutomationPeer, IInvokeProvider, IExpandCollapseProvider
		{
			#region Constructor
			public ConnectionModelControlAutomationPeer(UserControl owner) : base(owner)
			{
			}
			#endregion

			protected override System.Windows.Automation.Peers.AutomationControlType GetAutomationControlTypeCore()
			{
				return AutomationControlType.Custom;
			}

			public override object GetPattern(PatternInterface patternInterface)
			{
				// Returning the peer itself for Invoke and ExpandCollapse lets automation clients
				// select the connection and open or close its context menu; other patterns fall
				// back to the base peer.
				if (patternInterface == PatternInterface.Invoke ||
					patternInterface == PatternInterface.ExpandCollapse)
				{
					return this;
				}
				return base.GetPattern(patternInterface);
			}

			#region IInvokeProvider members

			public void Invoke()
			{
				// OnCreateAutomationPeer creates this peer with the owning ConnectionModelControl,
				// so the cast holds.
				ConnectionModelControl connectionModelControl = (ConnectionModelControl)this.Owner;
				connectionModelControl.DoInvoke();
			}
			#endregion

			#region IExpandCollapseProvider members
			public void Expand()
			{
				ConnectionModelControl connectionModelControl = (ConnectionModelControl)this.Owner;
				connectionModelControl.DoExpandContextMenu();
			}

			/// <summary>
			/// Collpase Menu
			/// </summary>
			public void Collapse()
			{
				ConnectionModelControl connectionModelControl = (ConnectionModelControl)this.Owner;
				connectionModelControl.DoCollapseContextMenu();
			}

			/// <summary>
			/// Expanding State
			/// </summary>
			public ExpandCollapseState ExpandCollapseState
			{
				get
				{
					ConnectionModelControl connectionModelControl = (ConnectionModelControl)this.Owner;
					// The state mirrors the grid's context menu, so a menu closed by mouse is also
					// reported as Collapsed.
					return connectionModelControl.IsGridContextMenuOpened ? ExpandCollapseState.Expanded : ExpandCollapseState.Collapsed;
				}
			}
			#endregion
		}
		#endregion


		#region UI Automation Events
		public void DoInvoke()
        {
            // Invoking only marks the model as selected; no command from the context menu runs.
            this.Model.IsSelected = true;
        }
        #endregion
        #region IExpandCollapseProvider members
        public void DoExpandContextMenu()
        {
            if (mainGrid != null)
            {
                // Opening the menu in code shows the same Remove, Edit Parameters and Check
                // Consistency items as a right-click.
                mainGrid.ContextMenu.IsOpen = true;
            }

        }
        /// <summary>
        /// Collpase Menu
        /// </summary>
        public void DoCollapseContextMenu()
        {

            if (mainGrid != null)
            {
                mainGrid.ContextMenu.IsOpen = false;
            }
        }

        /// <summary>
        /// Expanding State
        /// </summary>
        public bool IsGridContextMenuOpened
        {
            get
            {
                if (mainGrid != null)
                {
                    return mainGrid.ContextMenu.IsOpen;
                }
                // Reports closed while mainGrid is not yet set.
                return false;
            }
        }
        #endregion

        #endregion

        private void DisableConnectionModelConsistencyChecksMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Runs every consistency check on the whole machine model, not only on this
            // connection.
            this.GetMachineConfigurationControl(this).MachineModel.DoAllConsistencyChecks();
        }
    }
}
