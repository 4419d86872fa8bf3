/*
 * A FrameworkElement whose two dependency properties carry the device model to validate and the
 * current project model. Validation rules are not part of the WPF element tree, so they can read
 * these values from an instance of this class, which bindings can fill.
 */
using System.Windows;
using GardeNor.Frame.Plugin.ViewModel;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Domain.Configuration.ValidationRules
    {
    public class DeviceModelValidationRuleDependencyObjectHelper : FrameworkElement
    {
        /// <summary>
        /// No metadata is given, so the property's default value is null until a value or binding
        /// sets it.
        /// </summary>
        public static readonly DependencyProperty DeviceModelToValidateProperty =
            DependencyProperty.Register( "DeviceModelToValidate",
                                         typeof(IDeviceModel),
                                         typeof(DeviceModelValidationRuleDependencyObjectHelper) );

        public static readonly DependencyProperty CurrentProjectModelProperty =
            DependencyProperty.Register("CurrentProjectModel",
                                         typeof(IProjectModel),
                                         typeof(DeviceModelValidationRuleDependencyObjectHelper));

        public IDeviceModel DeviceModelToValidate
        {
            get
            {
                // The property is registered with type IDeviceModel, so SetValue rejects other
                // types and this cast only meets IDeviceModel or null.
                return (IDeviceModel) GetValue(DeviceModelToValidateProperty);
            }
            set
            {
                SetValue(DeviceModelToValidateProperty, value);
            }
        }

        public IProjectModel CurrentProjectModel
        {
            get
            {
                return (IProjectModel) GetValue(CurrentProjectModelProperty);
            }
            set
            {
                SetValue(CurrentProjectModelProperty, value);
            }
        }
    }
}
