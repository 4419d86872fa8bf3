/*
 * Keeps custom project information fields in CoDeSys project information, with an XML config file
 * defining which fields exist. Each child of the "CustomFields" element in the config gives a key,
 * such as "CustomField01", and a default display name. For each key, three project entries hold
 * the name, the value and the "isInfo" flag, under "<key>_name", "<key>_value" and "<key>_isInfo".
 * GetCustomInformationFields re-reads the config and builds one field per key from those entries,
 * handing each field a callback that writes all three entries back. AddDefaultFieldsToProject
 * seeds the name entries from the config and saves the project.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GardeNor.Frame.Plugin.CoDeSys.Properties;
using GardeNor.Frame.Plugin.Util;

namespace GardeNor.Frame.Plugin.Domain.Properties
{
    internal class CustomFields
    {
        internal const string ROOT_ELEMENT_NAME = "CustomFields";
        internal const string NAME_ATTRIBUTE_NAME = "name";
        private const string NAME_KEY_TEMPLATE = "{0}_name";
        private const string VALUE_KEY_TEMPLATE = "{0}_value";
        private const string IS_INFO_KEY_TEMPLATE = "{0}_isInfo";
        private const string KEY_PREFIX = "CustomField";
        /// <summary>
        /// Reads and writes the per-project entries.
        /// </summary>
        private readonly IProjectInformationService projectInformationService;
        /// <summary>
        /// XML file listing the field keys and their default names; it is only read while it
        /// exists.
        /// </summary>
        private readonly FileInfo config;

        public CustomFields(IProjectInformationService projectInformationService, FileInfo config)
        {
            this.projectInformationService = projectInformationService;
            this.config = config;
        }

        /// <summary>
        /// Uses the standard config location from SpecialPaths.
        /// </summary>
        public CustomFields(IProjectInformationService projectInformationService)
        {
            this.projectInformationService = projectInformationService;
            config = SpecialPaths.CustomFieldsConfigFile;
        }

        public IList<CustomInformationField> GetCustomInformationFields(IProject project)
        {
            var customInformationFields = new List<CustomInformationField>();

            // Reload all custom fields for each projects. We cannot cache them because
            // CoDeSys allows to modify custom fields manually and project name key.
            Dictionary<string, string> keysToNames = ExtractKeysToNamesFromConfig();
            // Field order follows the dictionary's enumeration of the config keys.
            keysToNames.Keys.ToList().ForEach(key => AddCustomerInformationFieldFromKey(key, project, customInformationFields));

            return customInformationFields;
        }

        private void AddCustomerInformationFieldFromKey(string key, IProject project, ICollection<CustomInformationField> fields)
        {
            string name = projectInformationService.GetProjectInformation(MakeNameKey(key), project);
            string content = projectInformationService.GetProjectInformation(MakeValueKey(key), project);
            string isInfo = projectInformationService.GetProjectInformation(MakeIsInfoKey(key), project);

            // Default is false
            bool selected = false;
            if(isInfo != null)
            {
                // Only the exact text "true" marks the field as selected; a missing entry or any
                // other value leaves it false.
                selected = isInfo.Equals("true");
            }

            // The callback captures project and key, so saving the field later writes back to the
            // same project entries.
            var field = new CustomInformationField(ExctractIndex(key), content, selected, name, field1 => Save(project, key, field1));
            fields.Add(field);
        }

        private static string MakeIsInfoKey(string key)
        {
            return string.Format(IS_INFO_KEY_TEMPLATE, key);
        }

        private void Save(IProject project, string key, CustomInformationField field)
        {
            // Writes the value, then the flag, then the name, each as its own project entry.
            SaveContent(key, field, project);
            SaveIsInfo(key, field, project);
            projectInformationService.SetProjectInformation(MakeNameKey(key), field.Title, project);
        }

        private void SaveIsInfo(string key, CustomInformationField field, IProject project)
        {
            bool? isSelected = field.IsSelected;
            string value = "";
            // Null and false are both stored as an empty string, which
            // AddCustomerInformationFieldFromKey reads back as false.
            if(isSelected.HasValue && isSelected.Value)
            {
                value = "true";
            }
            projectInformationService.SetProjectInformation(MakeIsInfoKey(key), value, project);
        }

        private void SaveContent(string key, CustomInformationField field, IProject project)
        {
            projectInformationService.SetProjectInformation(MakeValueKey(key), field.Content, project);
        }

        private static string MakeValueKey(string key)
        {
            return string.Format(VALUE_KEY_TEMPLATE, key);
        }

        private Dictionary<string, string> ExtractKeysToNamesFromConfig()
        {
            // A missing config yields no keys, so GetCustomInformationFields returns an empty
            // list.
            if(!config.Exists)
            {
                return new Dictionary<string, string>();
            }

            Dictionary<string, string> keysToNames = new Dictionary<string, string>();

            XElement xElement = XElement.Load(config.FullName);

            // The "CustomFields" element may be the root itself or any descendant; the first one
            // found is used.
            XElement customFieldsElt = xElement.DescendantsAndSelf(ROOT_ELEMENT_NAME).FirstOrDefault();
            if(customFieldsElt == null)
            {
                throw new ArgumentException("Custom Fields must be child elements of a " + ROOT_ELEMENT_NAME + " element");
            }

            IEnumerable<XElement> fields = customFieldsElt.Elements();
            fields.ToList().ForEach(field =>
                {
                    XAttribute nameAtt = field.Attribute(NAME_ATTRIBUTE_NAME);
                    if(nameAtt == null)
                    {
                        throw new ArgumentException("Element " + field.Name.LocalName + " does not have a " + NAME_ATTRIBUTE_NAME + " attribute");
                    }
                    // The element's local name becomes the key, e.g. <CustomField03 name="Cost
                    // centre"/> gives key "CustomField03"; Add throws if two children share a
                    // name.
                    keysToNames.Add(field.Name.LocalName, nameAtt.Value);
                });

            return keysToNames;
        }

        public void AddDefaultFieldsToProject(IProject project)
        {
            Dictionary<string, string> keysToNames = ExtractKeysToNamesFromConfig();

            // Seeding runs only if the project has no name entry for the first config key; the
            // other keys are not checked.
            if(AreCustomFieldsAreadyThere(project, keysToNames.Keys))
            {
                return;
            }

            keysToNames.ToList()
                       .ForEach(keyToName => projectInformationService.SetProjectInformation(MakeNameKey(keyToName.Key), keyToName.Value, project));

            // The project is saved even when the config defines no fields.
            project.Save();
        }

        private bool AreCustomFieldsAreadyThere(IProject project, IEnumerable<string> allKeys)
        {
            string firstKey = allKeys.FirstOrDefault();
            if(string.IsNullOrEmpty(firstKey))
            {
                return false;
            }
            return projectInformationService.HasProjectInformationFor(MakeNameKey(firstKey), project);
        }

        private static string MakeNameKey(string customField)
        {
            return string.Format(NAME_KEY_TEMPLATE, customField);
        }

        public static string MakeKeyWithIndex(int index)
        {
            // Pads the index to at least two digits: 3 gives "CustomField03", 12 gives
            // "CustomField12" and 123 gives "CustomField123".
            return string.Format("{0}{1}", KEY_PREFIX, index.ToString("00"));
        }

        private static int ExctractIndex(string key)
        {
            // Removes the prefix and parses the rest, so "CustomField07" gives 7; a key that
            // leaves anything else, such as "Other", makes int.Parse throw FormatException.
            string indexString = key.Replace(KEY_PREFIX, "");
            return int.Parse(indexString);
        }
    }
}
