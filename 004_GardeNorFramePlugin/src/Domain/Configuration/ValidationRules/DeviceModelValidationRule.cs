/*
 * Validates a device name entered through a WPF binding. It first checks that the name is a valid
 * IEC name and then that it is unique in the project, and it returns a localized error for the
 * first check that fails. The device and project are taken from the dependency-object helper when
 * it supplies both. Otherwise they come from the rule's own properties, and if neither source
 * supplies both, every value passes.
 */
using GardeNor.Frame.Plugin.Localisation;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using GardeNor.Frame.Plugin.ViewModel;

namespace GardeNor.Frame.Plugin.Domain.Configuration.ValidationRules
{
    public class DeviceModelValidationRule : ValidationRule
    {
        #region Members
        private IDeviceModel deviceModelToValidate;
        #endregion Members

        #region Properties
        public IDeviceModel DeviceModelToValidate
        {
            get { return deviceModelToValidate; }
            set { deviceModelToValidate = value; }
        }

        private IProjectModel currentProjectModel;
        public IProjectModel CurrentProjectModel
        {
            get { return currentProjectModel; }
            set { currentProjectModel = value; }
        }

        private DeviceModelValidationRuleDependencyObjectHelper deviceModelValidationRuleDependencyObjectHelper;
        public DeviceModelValidationRuleDependencyObjectHelper DeviceModelValidationRuleDependencyObjectHelper
        {
            get { return deviceModelValidationRuleDependencyObjectHelper; }
            set { deviceModelValidationRuleDependencyObjectHelper = value; }
        }
        #endregion Properties

        /// <summary>
        /// The IEC check always runs before the uniqueness check, so an invalid name reports only
        /// the IEC error. Because ToString is called on value, value must be non-null whenever a
        /// device and a project are available.
        /// </summary>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // The helper takes precedence. If the helper exists but its device or project is null,
            // validation falls through to the properties below rather than passing.
            if (deviceModelValidationRuleDependencyObjectHelper != null)
            {
                IDeviceModel deviceModelToValidate = deviceModelValidationRuleDependencyObjectHelper.DeviceModelToValidate;
                IProjectModel projectModel = deviceModelValidationRuleDependencyObjectHelper.CurrentProjectModel;
                if (deviceModelToValidate != null && projectModel != null)
                {
                    bool isNameValid = deviceModelToValidate.CheckNameIsValid(value.ToString());
                    if (!isNameValid)
                    {
                        return new ValidationResult(false, new Loc("Configuration:Device_Name_Not_Valid_IEC").Text);
                    }
                    else
                    {
                        // The name is checked together with the device being edited, not on its
                        // own.
                        bool isNameUnique = projectModel.CheckDeviceNameUniqueness(value.ToString(), deviceModelToValidate);
                        if (!isNameUnique)
                        {
                            return new ValidationResult(false, new Loc("Configuration:Device_Name_Not_Unique").Text);
                        }

                        return ValidationResult.ValidResult;
                    }
                }
            }
            if (DeviceModelToValidate != null && currentProjectModel != null)
            {
                bool isNameValid = DeviceModelToValidate.CheckNameIsValid(value.ToString());
                if (!isNameValid)
                {
                    return new ValidationResult(false, new Loc("Configuration:Device_Name_Not_Valid_IEC").Text);
                }
                else
                {
                    bool isNameUnique = currentProjectModel.CheckDeviceNameUniqueness(value.ToString(), DeviceModelToValidate);
                    if (!isNameUnique)
                    {
                        return new ValidationResult(false, new Loc("Configuration:Device_Name_Not_Unique").Text);
                    }

                    return ValidationResult.ValidResult;
                }
            }

            // With no complete source of device and project, the rule never blocks input.
            return ValidationResult.ValidResult;
        }
    }
}
