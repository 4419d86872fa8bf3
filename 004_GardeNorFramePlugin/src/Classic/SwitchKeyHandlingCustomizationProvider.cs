using System.Windows;
using System.Windows.Input;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using JaldeMex.M_SolutionDesigner.Constants;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.Help;

namespace GardeNor.Frame.Plugin.Classic
{
    /// <summary>
    /// We implement the IOEMCustomizationProvider interface and the ISwitchKeyHandlingCustomizationProvider interface,
    /// associate the instance of the class with the public interface, and provide this to CoDeSys.
    /// </summary>
    [TypeGuid("{B8DBCD59-D83A-4ece-92E1-0685CF261762}")]
    public class SwitchKeyHandlingCustomizationProvider : IOEMCustomizationProvider, ISwitchKeyHandlingCustomizationProvider
    {
        bool letCoDeSysRule = true;

        public SwitchKeyHandlingCustomizationProvider()
        {
            DoNotUseOnlyNeededForClassicView.SwitchKeyHandling = this;
        }

        public bool HasValue(string stSection, string stKey)
        {
            // While CoDeSys has key handling, no value is claimed and CoDeSys handles everything.
            if (this.letCoDeSysRule)
            {
                // important special-cases
                return false;
            }
            
            if (stSection == IXMETORConst.frameSection && stKey == IXMETORConst.omitShourtcutHandlingKey)
            {
                // CoDeSys is asking whether it may receive all the keys - we say NO for Context-specific help.
                return true;
            }
            
            // Help is only claimed when a WPF dependency object holds keyboard focus; other focus
            // stays with CoDeSys.
            if ((stSection == IXMETORConst.frameSection && stKey == IXMETORConst.contextSensitiveOnlineHelpKey)
                && Keyboard.FocusedElement is DependencyObject)
            {
                // we say YES for all cases where a dependency object is focused because we can do something for those cases only
                // [because we could only detect these dependency objects, CoDeSys does all the others]
                return true;
            }
            
            return false;
        }

        public object GetValue(string stSection, string stKey)
        {
            if (this.letCoDeSysRule)
            {
                // important special-cases
                return null;
            }
            
            if (stSection == IXMETORConst.frameSection && stKey == IXMETORConst.omitShourtcutHandlingKey)
            {
                // yes, we declined the pressed key above... the key will be processed by CoDeSys
                return true;
            }
            
            // Shows help for the focused WPF element; null is returned either way.
            if (stSection == IXMETORConst.frameSection && stKey == IXMETORConst.contextSensitiveOnlineHelpKey)
            {
                DependencyObject focusedElement = Keyboard.FocusedElement as DependencyObject;
                if (focusedElement != null)
                {
                    OnlineHelpProvider.ShowHelp(focusedElement);
                }
                return null;
            }

            // if we end up here: key handled, no return value
            return null;
        }

        /// <summary>
        /// Handling starts with CoDeSys and only moves here after StopGivingKeyHandlingToCoDeSys.
        /// </summary>
        public void StartGivingKeyHandlingToCoDeSys()
        {
            this.letCoDeSysRule = true;
        }

        public void StopGivingKeyHandlingToCoDeSys()
        {
            this.letCoDeSysRule = false;
        }
    }
}
