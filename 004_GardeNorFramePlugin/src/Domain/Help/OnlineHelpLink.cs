/*
 * Maps fixed help keys to help-file topic references and hands them to XAML as a markup extension.
 * A static table is filled once, when the type is first used. Each instance looks up its key in
 * the constructor and stores the result, which ProvideValue and Link then return unchanged.
 * Unknown keys and the parameterless constructor both yield null.
 */
namespace GardeNor.Frame.Plugin.Domain.Help
{
    using System;
    using System.Collections.Generic;


    using MarkupExtension = System.Windows.Markup.MarkupExtension;
    using MarkupExtensionReturnType = System.Windows.Markup.MarkupExtensionReturnTypeAttribute;

    /// <summary>
    /// Allows help content to be linked in xaml as Help="{x:OnlineHelpLink}"
    /// where the value is predefined in this class.
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class OnlineHelpLink : MarkupExtension
    {
        // ReSharper disable once InconsistentNaming
        private static readonly Dictionary<string, string> _onlineHelpLinks;

        /// <summary>
        /// Link to an help article which is in _onlineHelpLinks.
        /// </summary>
        private readonly string _helpLink;

        /// <summary>
        /// Initializes static members of the OnlineHelpLink class.
        /// </summary>
        static OnlineHelpLink()
        {
            // The dictionary must exist before Initialize runs, because Initialize adds straight
            // into it.
            _onlineHelpLinks = new Dictionary<string, string>();
            // Dictionary.Add throws on a repeated key, and inside a static constructor that
            // surfaces as a TypeInitializationException and leaves the type unusable, so every key
            // added in Initialize must be unique.
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the OnlineHelpLink class.
        /// </summary>
        public OnlineHelpLink()
        {
            // Left Empty
        }

        /// <summary>
        /// Initializes a new instance of the OnlineHelpLink class.
        /// </summary>
        /// <param name="helpLink">
        /// Link to an help article which is in _onlineHelpLinks.
        /// </param>
        public OnlineHelpLink(string helpLink)
        {
            // The lookup is exact and case-sensitive. A missing key leaves _helpLink null, and a
            // null helpLink makes TryGetValue throw ArgumentNullException.
            _onlineHelpLinks.TryGetValue(helpLink, out _helpLink);
        }

        // ReSharper disable once UnusedParameter.Global
        /// <inheritdoc />
        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returns the value fixed at construction, or null when the key was not found;
            // serviceProvider is not used.
            return _helpLink;
        }

        /// <summary>
        /// Gets the help link.
        /// </summary>
        public string Link
        {
            get
            {
                // Gives the same value as ProvideValue, for use from code.
                return _helpLink;
            }
        }

        /// <summary>
        /// SomeHelpLink : HelpFile.chm::/WebArticleNum.Html#topic
        /// </summary>
        private static void Initialize()
        {
            // Keys are the strings that XAML passes as the extension's constructor argument, so
            // renaming a key breaks every markup that uses it.
            _onlineHelpLinks.Add("OnlineHelpLinkHomeScreen", "SoMProg.chm::/SoMProg_D-SE-0001268.htm#D-SE-0001268.3");

            _onlineHelpLinks.Add("OnlineHelpLinkOnlineLogin", "SoMProg.chm::/SoMProg_D-SE-0002091.htm#D-SE-0002091.1");

            _onlineHelpLinks.Add("OnlineHelpLinkAddExpansionDeviceDialog", "SoMProg.chm::/SoMProg_D-SE-0001884.htm#D-SE-0001884.10");

            _onlineHelpLinks.Add("OnlineHelpLinkAddBusSlaveDeviceDialog", "SoMProg.chm::/SoMProg_D-SE-0001884.htm#D-SE-0001884.12");

            _onlineHelpLinks.Add("OnlineHelpLinkAddConnectionManagerDeviceDialog", "SoMProg.chm::/SoMProg_D-SE-0001884.htm#D-SE-0001884.11");

            // These five address-settings keys all point to the same page and anchor, so changing
            // that topic means editing each entry.
            _onlineHelpLinks.Add("OnlineHelpLinkASIBusAddressSettingsDialog", "SoMProg.chm::/SoMProg_D-SE-0004394.htm#D-SE-0004394.4");

            _onlineHelpLinks.Add("OnlineHelpLinkCANBusAddressSettingsDialog", "SoMProg.chm::/SoMProg_D-SE-0004394.htm#D-SE-0004394.4");

            _onlineHelpLinks.Add("OnlineHelpLinkEthernetBusAddressSettingsDialog", "SoMProg.chm::/SoMProg_D-SE-0004394.htm#D-SE-0004394.4");

            _onlineHelpLinks.Add("OnlineHelpLinkModbusAddressSettingsDialog", "SoMProg.chm::/SoMProg_D-SE-0004394.htm#D-SE-0004394.4");

            _onlineHelpLinks.Add("OnlineHelpLinkProfibusAddressSettingsDialog", "SoMProg.chm::/SoMProg_D-SE-0004394.htm#D-SE-0004394.4");

            _onlineHelpLinks.Add("OnlineHelpLinkShowExistingMachine", "SoMProg.chm::/SoMProg_D-SE-0001275.htm#D-SE-0001275.1");

            _onlineHelpLinks.Add("OnlineHelpLinkBrowseForExistingProject", "SoMProg.chm::/SoMProg_D-SE-0001275.htm#D-SE-0001275.4");

            _onlineHelpLinks.Add("OnlineHelpLinkCreateNewMachine", "SoMProg.chm::/SoMProg_D-SE-0001645.htm#D-SE-0001645.1");

            _onlineHelpLinks.Add("OnlineHelpLinkCreateStandardProject", "SoMProg.chm::/SoMProg_D-SE-0011862.htm#D-SE-0011862.1");

            _onlineHelpLinks.Add("OnlineHelpLinkCreateProjectFromTVDA", "SoMProg.chm::/SoMProg_D-SE-0001271.htm#D-SE-0001271.1");

            _onlineHelpLinks.Add("OnlineHelpLinkCreateProjectFromApplication", "SoMProg.chm::/SoMProg_D-SE-0001656.htm#D-SE-0001656.1");

            _onlineHelpLinks.Add("OnlineHelpLinkCreateProjectFromExistingProject", "SoMProg.chm::/SoMProg_D-SE-0001272.htm#D-SE-0001272.1");

            _onlineHelpLinks.Add("OnlineHelpLinkMachineWorkflows", "SoMProg.chm::/SoMProg_D-SE-0001725.htm#D-SE-0001725.1");

            _onlineHelpLinks.Add("OnlineHelpLinkCommissionMachine", "SoMProg.chm::/SoMProg_D-SE-0001278.htm#D-SE-0001278.1");

            _onlineHelpLinks.Add("OnlineHelpLinkUploadProject", "SoMProg.chm::/SoMProg_D-SE-0001279.htm#D-SE-0001279.1");

            _onlineHelpLinks.Add("OnlineHelpLinkUpdateFirmware", "SoMProg.chm::/SoMProg_D-SE-0001280.htm#D-SE-0001280.1");

            // LearningCenter, QuickOverview, ELearning and ELearningExamples share one target,
            // while TrainingManual differs only in its anchor.
            _onlineHelpLinks.Add("OnlineHelpLinkLearningCenter", "SoMProg.chm::/SoMProg_D-SE-0002662.htm#D-SE-0002662.1");

            _onlineHelpLinks.Add("OnlineHelpLinkQuickOverview", "SoMProg.chm::/SoMProg_D-SE-0002662.htm#D-SE-0002662.1");

            _onlineHelpLinks.Add("OnlineHelpLinkTrainingManual", "SoMProg.chm::/SoMProg_D-SE-0002662.htm#D-SE-0002662.0");

            _onlineHelpLinks.Add("OnlineHelpLinkELearning", "SoMProg.chm::/SoMProg_D-SE-0002662.htm#D-SE-0002662.1");

            _onlineHelpLinks.Add("OnlineHelpLinkELearningExamples", "SoMProg.chm::/SoMProg_D-SE-0002662.htm#D-SE-0002662.1");

            _onlineHelpLinks.Add("OnlineHelpLinkPreferencesDialog", "SoMProg.chm::/SoMProg_D-SE-0001615.htm#D-SE-0001615.1");

            _onlineHelpLinks.Add("OnlineHelpLinkMachineProperties", "SoMProg.chm::/SoMProg_D-SE-0001830.htm#D-SE-0001830.1");

            _onlineHelpLinks.Add("OnlineHelpLinkMachinePropertiesGeneral", "SoMProg.chm::/SoMProg_D-SE-0001365.htm#D-SE-0001365.1");

            _onlineHelpLinks.Add("OnlineHelpLinkMachinePropertiesDescription", "SoMProg.chm::/SoMProg_D-SE-0001366.htm#D-SE-0001366.1");

            _onlineHelpLinks.Add("OnlineHelpLinkMachinePropertiesCustomInformation", "SoMProg.chm::/SoMProg_D-SE-0001367.htm#D-SE-0001367.1");

            // Report and ReportPrint share one target; ReportCustomization uses another anchor on
            // the same page.
            _onlineHelpLinks.Add("OnlineHelpLinkReport", "SoMProg.chm::/SoMProg_D-SE-0001381.htm#D-SE-0001381.2");

            _onlineHelpLinks.Add("OnlineHelpLinkReportPrint", "SoMProg.chm::/SoMProg_D-SE-0001381.htm#D-SE-0001381.2");

            _onlineHelpLinks.Add("OnlineHelpLinkReportCustomization", "SoMProg.chm::/SoMProg_D-SE-0001381.htm#D-SE-0001381.5");

            _onlineHelpLinks.Add("OnlineHelpLinkMachineConfiguration", "SoMProg.chm::/SoMProg_D-SE-0001841.htm#D-SE-0001841.1");

            _onlineHelpLinks.Add("OnlineHelpLinkPLCParameterControl", "SoMProg.chm::/SoMProg_D-SE-0001884.htm#D-SE-0001884.1");

            // A new key is added by appending an Add call here; its value is only returned, never
            // checked against the help file.
            _onlineHelpLinks.Add("OnlineHelpLinkMachineCommissioning", "SoMProg.chm::/SoMProg_D-SE-0001379.htm#D-SE-0001379.1");
        }
    }
}
