/*
 * Places a device information panel into a caller's Panel and fills it from a commissioning model.
 * SetCommissioningModel must run before InformationModelChanged receives a DeviceInformationModel,
 * because that path queries the stored model. A null argument, or any other type, only collapses
 * the panel. Show attaches the control once, collapsed, and then makes it visible.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.Util;
using GardeNor.Frame.Plugin.ViewModel.Commissioning;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Controls.Commissioning
{
	public partial class OnlineDeviceInformationControl : UserControl
	{
		private ICommissioningModel commissioningModel;

		public OnlineDeviceInformationControl()
		{
			this.InitializeComponent();
		}

		public void ShowOnlineDeviceInformation(Panel position)
		{
			Show(position, this);
		}

		public void InformationModelChanged(Object informationModel)
		{
			if ( informationModel == null )
			{
				this.OnlineDeviceInformation.Visibility = Visibility.Collapsed;
			}
			else
			{
				var dim = informationModel as DeviceInformationModel;
				if ( dim == null )
				{
					this.OnlineDeviceInformation.Visibility = Visibility.Collapsed;
				}
				else
				{
					// Replaces the DataContext, which SetCommissioningModel had set to the model,
					// with the selected device's online information, looked up by its ObjectGuid.
					IOnlineDeviceInformation onlineDeviceInformation = this.commissioningModel.GetOnlineDeviceInformation(dim.ObjectGuid);
					this.DataContext = onlineDeviceInformation;
					this.OnlineDeviceInformation.Visibility = Visibility.Visible;
				}
			}
		}

		private static void Show(Panel position, UIElement control)
		{
			Associate(position, control);
			control.Visibility = Visibility.Visible;
		}

		private static void Hide(Panel parent, UIElementCollection uiElements)
		{
			SetVisibility(uiElements, Visibility.Hidden);
			RemoveChildren(parent);
		}

		private static void SetVisibility(UIElementCollection uiElements, Visibility collapsed)
		{
			foreach ( UIElement uiElement in uiElements )
			{
				uiElement.Visibility = collapsed;
			}
		}

		private static void RemoveChildren(Panel parent)
		{
			// Removes every child; an empty panel is handled because the count is then zero.
			parent.Children.RemoveRange(0, parent.Children.Count);
		}

		private static void Associate(Panel wpfControl, UIElement hostee)
		{
			UIElementCollection children = wpfControl.Children;
			Associate(children, hostee);
		}

		private static void Associate(UIElementCollection children, UIElement hostee)
		{
			// Compares by reference, so calling Show repeatedly never adds the same control twice.
			Boolean tempBool = UIElementExtensions.ToList(children).Any(control => ReferenceEquals(control, hostee));
			if ( !tempBool )
			{
				// Added collapsed; Show sets it to Visible after Associate returns.
				hostee.Visibility = Visibility.Collapsed;
				children.Add(hostee);
			}
		}

		public void SetCommissioningModel(ICommissioningModel model)
		{
			this.commissioningModel = model;
			this.DataContext = this.commissioningModel;
		}

        #region Button_Click

        private void Button_Click(Object sender, RoutedEventArgs e)
        {
            // Each application row's button is disabled after its first click, and nothing here
            // enables it again.
            Button button = (Button)sender;
            button.IsEnabled = false;
        }

        #endregion
    }
}
