/*
 * Stores and reads report header and footer layout choices as string properties on a project
 * through IProperties. Each of six slots (left, center and right of header and footer) holds the
 * enum name of a ReportCustomizationOptions value. The constructor fills empty slots with
 * defaults, and the slot content properties translate between stored names and localized display
 * texts for the selection lists. The free texts and the print location are plain properties, and
 * the logo is fetched from the picture service under a fixed auxiliary key.
 */
using GardeNor.Frame.Plugin;
using GardeNor.Frame.Plugin.Localisation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace GardeNor.Frame.Plugin.Domain.Report
{
    public class ReportCustomization : IReportCustomization
    {
        #region Constants

        public static readonly string KEY_FOR_AUXILIARY_PROPERTIES = "ReportCustomizationProperties";


        /// <summary>
        /// Property keys under which the two free customization texts are stored per project.
        /// </summary>
        public static String TEXT_1_KEY = "Report_Customization_String1_Key";
        public static String TEXT_2_KEY = "Report_Customization_String2_Key";

        /// <summary>
        /// Holds the print location; only a value equal to LOCATION_KEY_FOOTER_VALUE makes
        /// ShouldPrintInFooter true.
        /// </summary>
        public static String LOCATION_KEY = "Report_Customization_Location_Key";
        public static String AUXILIARY_KEY_FOR_LOGO = "ReportCustomizationLogo";

        public static String LOCATION_KEY_HEADER_VALUE = "Print_In_Header";
        public static String LOCATION_KEY_FOOTER_VALUE = "Print_In_Footer";

        /// <summary>
        /// Each localized text is read once when the type is initialised, so all later lookups use
        /// the strings of the language active at that moment.
        /// </summary>
        public static readonly String text1OptionLocalized = new Loc("Report:Text1Option_txt").Text;
        public static readonly String text2OptionLocalized = new Loc("Report:Text2Option_txt").Text;
        public static readonly String logoOptionLocalized = new Loc("Report:LogoOption_txt").Text;
        public static readonly String dateOptionLocalized = new Loc("Report:DateOption_txt").Text;
        public static readonly String projectNameOptionLocalized = new Loc("Report:ProjectNameOption_txt").Text;
        public static readonly String pageNumberOptionLocalized = new Loc("Report:PageNumberOption_txt").Text;
        public static readonly String pageTitleOptionLocalized = new Loc("Report:PageTitleOption_txt").Text;

        /// <summary>
        /// Display order for the content selection lists, with page title placed after logo.
        /// </summary>
        private static readonly IList<String> contentOptions = new List<String>() { text1OptionLocalized, text2OptionLocalized, logoOptionLocalized,
        pageTitleOptionLocalized, dateOptionLocalized, projectNameOptionLocalized, pageNumberOptionLocalized };

        private static readonly String headerLocalized = new Loc("Report:Custom_Location_Header").Text;
        private static readonly String footerLocalized = new Loc("Report:Custom_Location_Footer").Text;

        private static readonly List<String> list = new List<String>() { headerLocalized, footerLocalized };

        /// <summary>
        /// Property keys for the six slots; each slot stores an enum name of
        /// ReportCustomizationOptions, not a display text.
        /// </summary>
        public static readonly String CENTER_HEADER_KEY = "CenterHeaderKey";
        public static readonly String RIGHT_HEADER_KEY = "RightHeaderKey";
        public static readonly String LEFT_FOOTER_KEY = "LeftFooterKey";
        public static readonly String CENTER_FOOTER_KEY = "CenterFooterKey";
        public static readonly String RIGHT_FOOTER_KEY = "RightFooterKey";
        public static readonly String LEFT_HEADER_KEY = "LeftHeaderKey";

        public static readonly String[] ALL_CONTENT_LOCATION_KEYS = new String[]
    {
        LEFT_HEADER_KEY, CENTER_HEADER_KEY, RIGHT_HEADER_KEY, LEFT_FOOTER_KEY, CENTER_FOOTER_KEY, RIGHT_FOOTER_KEY
    };

        /// <summary>
        /// Single translation table between options and display texts. FromLocalized searches it by
        /// value and ToLocalized by key, so every option used in a slot needs an entry here.
        /// </summary>
        private static readonly IDictionary<ReportCustomizationOptions, String> keyToLocalized = new Dictionary<ReportCustomizationOptions, String>() {
        { ReportCustomizationOptions.Text1, text1OptionLocalized },
        { ReportCustomizationOptions.Text2, text2OptionLocalized },
        { ReportCustomizationOptions.Logo, logoOptionLocalized },
        { ReportCustomizationOptions.Date, dateOptionLocalized },
        { ReportCustomizationOptions.PageNumber, pageNumberOptionLocalized },
        { ReportCustomizationOptions.ProjectName, projectNameOptionLocalized },
        { ReportCustomizationOptions.PageTitle, pageTitleOptionLocalized }
    };

        /// <summary>
        /// Default option per slot, written by the constructor into slots that are still empty; it
        /// must contain every key of ALL_CONTENT_LOCATION_KEYS, or the indexer throws.
        /// </summary>
        private static readonly IDictionary<String, ReportCustomizationOptions> locationToDefault =
            new Dictionary<String, ReportCustomizationOptions>() {
        { LEFT_HEADER_KEY, ReportCustomizationOptions.Text1 },
        { CENTER_HEADER_KEY, ReportCustomizationOptions.Text2 },
        { RIGHT_HEADER_KEY, ReportCustomizationOptions.Logo },
        { LEFT_FOOTER_KEY, ReportCustomizationOptions.Date },
        { CENTER_FOOTER_KEY, ReportCustomizationOptions.ProjectName },
        { RIGHT_FOOTER_KEY, ReportCustomizationOptions.PageNumber }
    };

        #endregion Constants

        private readonly IProject project;
        private readonly IProperties properties;
        private readonly IAuxiliaryPictureService pictureService;

        /// <summary>
        /// Constructing an instance writes defaults into the project, so merely creating the
        /// customization can change the stored properties.
        /// </summary>
        public ReportCustomization(IProject project, IProperties properties, IAuxiliaryPictureService pictureService)
        {
            this.project = project;
            this.properties = properties;
            this.pictureService = pictureService;

            //Set default values in project if empty
            ALL_CONTENT_LOCATION_KEYS.ToList().ForEach(location =>
                {
                    // Null and empty both count as unset, while any existing value, even an
                    // invalid name, is kept. For example, an empty left-header slot is filled with
                    // "Text1".
                    if (String.IsNullOrEmpty(properties.Get(project, location)))
                    {
                        properties.Put(project, location, Convert(locationToDefault[location]));
                    }
                }
            );
        }

        /// <summary>
        /// Turns an option into its enum name, the form stored in the properties; for example, Logo
        /// becomes "Logo".
        /// </summary>
        private static String Convert(ReportCustomizationOptions option)
        {
            return Enum.GetName(typeof(ReportCustomizationOptions), option);
        }

        public Boolean ShouldPrintInFooter
        {
            get
            {
                string printLocation = properties.Get(project, LOCATION_KEY);
                if (String.IsNullOrEmpty(printLocation))
                {
                    return false;
                }

                // The comparison is ordinal and case-sensitive, so only the exact footer value
                // matches and any other text yields false.
                return printLocation.Equals(LOCATION_KEY_FOOTER_VALUE);
            }
        }

        public String Text1
        {
            get { return properties.Get(project, TEXT_1_KEY); }
            set { properties.Put(project, TEXT_1_KEY, value); }
        }

        public String Text2
        {
            get { return properties.Get(project, TEXT_2_KEY); }
            set { properties.Put(project, TEXT_2_KEY, value); }
        }

        public Image Image
        {
            // HasImage treats a null result here as meaning there is no logo.
            get { return pictureService.TryGetPicture(project, AUXILIARY_KEY_FOR_LOGO); }
        }

        public byte[] GetImageAsByteArray()
        {
            return pictureService.GetPictureAsByteArray(project, AUXILIARY_KEY_FOR_LOGO);
        }

        /// <summary>
        /// Builds a fresh ReportCustomizations on each read from the three stored header slot
        /// names.
        /// </summary>
        public ReportCustomizations Header
        {
            get
            {
                ReportCustomizations custom = new ReportCustomizations();

                // Enum.Parse throws if a stored slot value is not an option name; the
                // constructor's defaults keep empty slots from reaching here.
                custom.Left = Convert(properties.Get(project, LEFT_HEADER_KEY));
                custom.Center = Convert(properties.Get(project, CENTER_HEADER_KEY));
                custom.Right = Convert(properties.Get(project, RIGHT_HEADER_KEY));

                return custom;
            }
        }

        public ReportCustomizations Footer
        {
            get
            {
                ReportCustomizations custom = new ReportCustomizations();

                custom.Left = Convert(properties.Get(project, LEFT_FOOTER_KEY));
                custom.Center = Convert(properties.Get(project, CENTER_FOOTER_KEY));
                custom.Right = Convert(properties.Get(project, RIGHT_FOOTER_KEY));

                return custom;
            }
        }

        public Boolean HasImage
        {
            // Goes through Image, so each check queries the picture service again.
            get { return !(Image == null); }
        }

        public IList<String> LocationOptions
        {
            get { return list; }
        }

        public IList<String> ContentOptions
        {
            get { return contentOptions; }
        }

        public String LeftHeaderContent
        {
            get { return GetLocalized(LEFT_HEADER_KEY); }
            set { PutFromLocalized(LEFT_HEADER_KEY, value); }
        }

        private void PutFromLocalized(String key, String value)
        {
            // Maps a display text back to a stored name; for example, the localized logo text maps
            // to Logo, and "Logo" is stored.
            properties.Put(project, key, Convert(FromLocalized(value)));
        }

        private String GetLocalized(String key)
        {
            // Maps a stored name to a display text: "Text1" parses to Text1, which then maps to
            // the localized Text1 option string.
            return ToLocalized(Convert(properties.Get(project, key)));
        }

        private static ReportCustomizationOptions Convert(String option)
        {
            // Parsing is case-sensitive, so "logo" does not parse, and unknown names throw
            // ArgumentException.
            return (ReportCustomizationOptions)Enum.Parse(typeof(ReportCustomizationOptions), option);
        }

        public String CenterHeaderContent
        {
            get { return GetLocalized(CENTER_HEADER_KEY); }
            set { PutFromLocalized(CENTER_HEADER_KEY, value); }
        }

        public String RightHeaderContent
        {
            get { return GetLocalized(RIGHT_HEADER_KEY); }
            set { PutFromLocalized(RIGHT_HEADER_KEY, value); }
        }

        public String LeftFooterContent
        {
            get { return GetLocalized(LEFT_FOOTER_KEY); }
            set { PutFromLocalized(LEFT_FOOTER_KEY, value); }
        }

        public String CenterFooterContent
        {
            get { return GetLocalized(CENTER_FOOTER_KEY); }
            set { PutFromLocalized(CENTER_FOOTER_KEY, value); }
        }

        public String RightFooterContent
        {
            get { return GetLocalized(RIGHT_FOOTER_KEY); }
            set { PutFromLocalized(RIGHT_FOOTER_KEY, value); }
        }

        private static ReportCustomizationOptions FromLocalized(String value)
        {
            // First throws InvalidOperationException when the text matches no option; matching
            // uses exact string equality.
            return keyToLocalized.First(keyValuePair => keyValuePair.Value == value).Key;
        }

        private static String ToLocalized(ReportCustomizationOptions value)
        {
            // Every enum value read from storage must be in keyToLocalized, or the indexer throws
            // KeyNotFoundException.
            return keyToLocalized[value];
        }
    }
}
