#region using
using System;
#endregion

namespace JaldeMex.M_SolutionDesigner.Constants
{
    /// <summary>
    /// Holds shared identifiers, option keys, product codes and HMI values as public members; the
    /// GUIDs and strings are matched by other components, so changing a value changes what those
    /// components find.
    /// </summary>
    public class IXMETORConst
    {
        
        #region constants

        #region registry key

		/// <summary>
		/// Registry Sub Key
		/// </summary>
        public const string regSubKey = @"Software\JaldeMex\GardeNor";

        #endregion registry key

        #region GUID

        /// <summary> Command Category Guid for Help Commands </summary>
        public static readonly Guid GUID_HELPCOMMANDCATEGORY = new Guid("{ab91ad5b-a221-457b-b0a7-04dec62342cb}");
        /// <summary> Service Guid for Online Help </summary>
        public static readonly Guid GUID_ONLINEHELPSERVICE = new Guid("{EF0330CE-5108-4f66-BA7A-100F9D4AF87D}");
        /// <summary> Command Category Guid for Environment Commands </summary>
        public static readonly Guid GUID_VIEWCOMMANDCATEGORY = new Guid("{7550CC92-8A35-4635-A6A8-7B1882215928}");
        /// <summary> Command Category Guid for Build Commands </summary>
        public static readonly Guid GUID_BUILDCOMMANDCATEGORY = new Guid("{414200ce-c35b-4217-93a1-2d86f73732b0}");
        /// <summary> Command Category Guid for Online Commands </summary>
        public static readonly Guid GUID_ONLINECOMMANDCATEGORY = new Guid("{8ddbe3c7-2966-4ba9-a27b-7db46265241d}");
        /// <summary> Command Category Guid for File Commands </summary>
        public static readonly Guid GUID_FILECOMMANDCATEGORY = new Guid("{933fd0d8-81ea-4955-b480-24146f7ddd40}");
        /// <summary> Command Guid for FileOpen Command </summary>
        public static readonly Guid GUID_FILEOPENCOMMAND = new Guid("{9D09E965-6254-46fd-9C21-B27FD2E97B52}");
        /// <summary> Command Guid for FileOpenPicklist Command </summary>
        public static readonly Guid GUID_FILEPICKLISTCOMMAND = new Guid("{6CD635DE-B047-4402-8EF2-973AA9C415DF}");
        /// <summary> Service Guid for Preferences </summary>
        public static readonly Guid GUID_PREFERENCESSERVICE = new Guid("{E4A8AD33-50A5-4004-8A57-FF7060AC290B}");
		/// <summary> Command Category Guid for Functional Test 's Commands </summary>
    	public static readonly Guid GUID_FUNCTIONALTESTCOMMANDCATEGORY = new Guid("{B011F403-5BA2-4478-965E-86011575EFE8}");
        /// <summary> Command Category Guid for Compiler Messages Command </summary>
        public static readonly Guid GUID_COMPILERMESSAGECATEGORY = new Guid("{97f48d64-a2a3-4856-b640-75c046e37ea9}");
        /// <summary> License Manager Guid</summary>
        public static readonly Guid GUID_IXMETORLicenseManager = new Guid("{A7BCB594-CE11-480c-86BB-F33C8186B854}");
        #endregion GUID

        #region switches

        /// <summary> Switch name to disable sending Exception to JaldeMex</summary>
        public static readonly string DisableSendUnhandledExceptionSwitchName = "DisableSendUnhandledException";
		/// <summary> Switch name to disable functional test</summary>
        public static readonly string ShowFunctionalTestCommandsSwitchName = "ShowFunctionalTestCommands";

        #endregion switches

        #region others

        /// <summary>
        /// Constant for command line profile option
        /// </summary>
      
        public static readonly String CMDLINE_OPTION_PROFILE = "profile";

        /// <summary>
        /// Constant for command line frame option.
        /// </summary>
        public static readonly String CMDLINE_OPTION_FRAME = "frame";


        /// <summary>
        /// Constant for command line project option.
        /// </summary>
        public static readonly String CMDLINE_OPTION_PROJECT = "project";

        
    

        #endregion others

        #region Frame starter

        /// <summary>
        /// GuId of the Classic GUI plugin
        /// </summary>
        public static readonly String IXMETOR_Classic_Frame = "472275C5-CD38-4e4c-88F1-B80FD2B85B97";



        /// <summary>
        /// Guid of the NewGUI plugin.
        /// </summary>
        public static readonly String IXMETOR_NewGUI_Frame = "F6B45C5D-7405-433f-AA5C-7678486519DB";


        /// <summary>
        /// Default frame which will be launched in IXMETOR.
        /// </summary>
        public static readonly String IXMETOR_Default_Frame = IXMETOR_NewGUI_Frame;
        /// <summary>
        /// Read-only flag, fixed at true in this class; IXMETOR_Default_Frame above resolves to the
        /// NewGUI frame GUID.
        /// </summary>
        public static readonly bool manuallyFrameSelection = true;


        /// <summary>
        /// Title of the dialog that allow users to send bug reports
        /// </summary>
        public static readonly String bugReportTitle = "JaldeMex";

        /// <summary>
        /// Email address of the team that is processing bug reports
        /// </summary>
        public static readonly String bugReportAddress = "Support.Product@vendor.example";

        #endregion Frame starter

        #region FeatureHiding

        /// <summary>
        /// Section and key names used for feature hiding lookups; each is matched by exact string,
        /// so renaming one breaks the lookup.
        /// </summary>
        public static readonly string safetyDialogSection = "OnlineConnection";
        public static readonly string optionSection = "OptionStorage";
        public static readonly string deviceSection = "DeviceObject";
        public static readonly string convEdsSection = "EDSConverter";
        public static readonly string onlineHelpSection = "OnlineHelp";
        public static readonly string frameSection = "Frame";
        public static readonly string safetyDialogKey = "SafetyPopup";
        /// <summary>
        /// Option path rooted at the user's settings; the GUID segment and the trailing AtStartup2
        /// name are part of the key and must match exactly.
        /// </summary>
        public static readonly string optionKey = @"<UserRoot>/{A45C4DEC-304A-491c-BB07-0413896AA152}/AtStartup2";
        //This value is for the feature hiding check in Codesys kernel
        public static readonly string profileEquationKey = "ProfileEqualityComparer";
        /// <summary>
        /// Key name for the feature hiding setting that controls the update-device radio button.
        /// </summary>
        public static readonly string hideUpdateDevice = "HideUpdateDeviceRadioButton";
        public static readonly string supportDcfKey = "IsDCFSupported";
        public static readonly string onlineHelpRootChmKey = "ChmName";
        /// <summary>
        /// The value keeps the correct spelling "OmitShortcutHandling" even though the member name
        /// differs; the string, not the member name, is what gets matched.
        /// </summary>
        public static readonly string omitShourtcutHandlingKey = "OmitShortcutHandling";
        public static readonly string contextSensitiveOnlineHelpKey = "ContextSensitiveOnlineHelp";
        public static readonly string fallbackChmNameKey = "FallbackChmName";


        //Key used to get the option env. Active on startup (codesys\profile.xml)
        public static readonly string optionAtStartup = "ShowEmptyEnvironment";
        /// <summary>
        ///Chm filename to use when we cannot access the realtime.pow information.
        /// </summary>
        public static readonly string optionOnlineHelpFallbackChm = "CoDeSys.chm";
        /// <summary>
        /// Relative path beginning with a separator, so it is meant to be appended directly to a
        /// directory path with no separator of its own; it then climbs two levels and enters
        /// Registration.
        /// </summary>
        public static readonly string lmPath = @"\..\..\Registration\RegistrationWizard.exe";

        #endregion FeatureHiding

        #region Product Code

        /// <summary>
        /// Product part numbers compared as exact strings; they are constants here, so any change
        /// must match the codes they are checked against.
        /// </summary>
        public static readonly string TRIAL_PN = "MSDCHNSFNV30";
        public static readonly string RECOMMANDED_SINGLE_PN = "MSDCHNLRUA";
        public static readonly string RECOMMANDED_TEAM_PN = "MSDCHNLRTA";
        public static readonly string MANDATORY_SINGLE_PN = "MSDCHNLMUA";
        public static readonly string MANDATORY_TEAM_PN = "MSDCHNLMTA";
        public static readonly string SOMA_SOEXT_SINGLE_PN = "MSDCHLLMUV30S0";
        public static readonly string SOMA_SOEXT_TEAM_PN = "MSDCHLLMTV30S0";
        /// <summary>
        /// Product name and version shown or compared with these strings; both are fixed text and
        /// are not derived from the assembly version.
        /// </summary>
        public static readonly string prodName = "GardeNor";	//caution must be updated for maintenance
        public static readonly string prodVers = "03.00";	//caution must be updated for maintenance
        #endregion Product Code

        #region Identifiers of components Guids

        /// <summary>
        /// The communication editor factory's guid
        /// </summary>
        public static readonly Guid GUID_CommunicationEditorFactory = new Guid("{9b787fc7-e6d5-4af3-9317-ee531a45193e}");

        #region Vijeo

        /// <summary>
        /// The interface mode used to communicate with Vijeo Designer ( see IVijeoLoader.LoadSymbolFile() ).
        /// </summary>
        public static readonly string VijeoDesignerInterfaceMode = "Product=IXMETOR,Version=3.0";

        /// <summary>
        /// The HMI application object factory's guid
        /// </summary>
        public static readonly Guid GUID_HMIApplicationObjectFactory = new Guid("{CC74BDC2-657E-4bea-9CC3-BB4DA66C41E4}");


        /// <summary>
        /// The HMI application object editor factory's guid
        /// </summary>
        public static readonly Guid GUID_HMIApplicationObjectEditorFactory = new Guid("{099E35BF-0463-4f14-A2B2-5953644CA973}");

        /// <summary>
        /// The HMI application object's guid
        /// </summary>
        public static readonly Guid GUID_HMIApplicationObject = new Guid("{89685703-4AE7-4ed9-BA93-213865C66CEF}");
        /// <summary>
        /// A <see cref="string"/> that represents the HMI device type
        /// </summary>
        public static readonly string HMI_DeviceType = "4101";
        /// <summary>
        /// A <see cref="string"/> that represents the HMI Generic target Id 
        /// </summary>
        public static readonly string HMI_GenericTargetId = "101A 0001";
        /// <summary>
        /// A <see cref="string"/> that represents the HMI combo target Id 
        /// </summary>
        public static readonly string HMI_ComboTargetId = "101A 0002";
        /// <summary>
        /// A <see cref="string"/> that represents the HMI generic target version 
        /// </summary>
        public static readonly string HMI_GenericTargetVersion = "3.1.0.1";
        /// <summary>
        /// A <see cref="string"/> that represents the HMI combo target version 
        /// </summary>
        public static readonly string HMI_ComboTargetVersion = "3.1.0.1";
        /// <summary>
        /// The HMI Attribute key 
        /// </summary>
        public static readonly string HMI_Type_AttributeKey = "M_SolutionDesigner:HMIType";
        /// <summary>
        /// The VijeoDesigner_Generated Attribute key 
        /// </summary>
        public static readonly string HMI_CreatedByVijeoDesigner = "M_SolutionDesigner:CreatedByVijeoDesigner";    

        #endregion Vijeo


        #endregion Identifiers of components Guids

        #region Compiler message
                /// <summary> Switch name to add cross reference content</summary>
        public static readonly string AddCrossReferenceContentSwitchName = "AddCrossReferenceContent";

        /// <summary> Switch name to add symbol content</summary>
        public static readonly string AddSymbolFilesContentSwitchName = "AddSymbolFilesContent";

        /// <summary> Switch name to add eventTrace</summary>
        public static readonly string AddEventTraceSwitchName = "AddEventTrace";
        /// <summary> Switch name to add eventTrace call stack</summary>
        public static readonly string AddEventTraceCallStackSwitchName = "AddEventTraceCallStack";
        #endregion Compiler message


        #endregion constants
    }
}
