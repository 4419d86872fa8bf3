// Stand-in for the host's API: a data element (a parameter's value or one of its sub-elements).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.StandIn
{
    /// <summary>
    /// Keeps a data element's fields as plain settable properties; enumeration lookups match
    /// entries by their Value string against the element's Value, GetTypeString adds "(min..max)"
    /// only when both bounds are set, and Clone puts the enumeration and custom items into new
    /// lists but clones sub-elements recursively. DataElementCollection finds an element by
    /// identifier and gives the first match, or null.
    /// </summary>
    public class DataElement : IDataElement7, IEnumerationDataElement
    {
        public DataElement(string identifier, string visibleName, string baseType)
        {
            Identifier = identifier;
            VisibleName = visibleName;
            BaseType = baseType;
        }

        public string Identifier { get; private set; }

        public string VisibleName { get; set; }

        private string _description = string.Empty;
        private string _unit = string.Empty;

        /// <summary>Empty when the description gives none, as the host's.</summary>
        public string Description
        {
            get { return _description; }
            set { _description = value ?? string.Empty; }
        }

        /// <summary>Empty when the description gives none, as the host's.</summary>
        public string Unit
        {
            get { return _unit; }
            set { _unit = value ?? string.Empty; }
        }

        public string Value { get; set; }

        public string DefaultValue { get; set; }

        public string MinValue { get; set; }

        public string MaxValue { get; set; }

        public string BaseType { get; set; }

        public long LanguageModelPositionId { get; set; }

        public AccessRight OnlineAccess { get; set; } = AccessRight.ReadWrite;

        public AccessRight OfflineAccess { get; set; } = AccessRight.ReadWrite;

        public List<EnumerationValue> Enumeration { get; private set; } = new List<EnumerationValue>();

        public DataElementCollection SubElements { get; private set; } = new DataElementCollection();

        IDataElementCollection IDataElement.SubElements
        {
            get { return SubElements; }
        }

        public bool HasSubElements
        {
            get { return SubElements.Count > 0; }
        }

        public bool IsEnumeration
        {
            get { return Enumeration.Count > 0; }
        }

        public IEnumerationValue[] EnumerationValues
        {
            get { return Enumeration.ToArray(); }
        }

        public IEnumerationValue EnumerationValue
        {
            get { return Enumeration.FirstOrDefault(e => e.Value == Value); }
        }

        public int GetValueEnumerationIndex()
        {
            return Enumeration.FindIndex(e => e.Value == Value);
        }

        public CustomItemList CustomItems { get; private set; } = new CustomItemList();

        ICustomItemList IDataElement.CustomItems
        {
            get { return CustomItems; }
        }

        public string GetValueForEnumeration(IEnumerationValue enumerationValue)
        {
            return ((EnumerationValue)enumerationValue).Value;
        }

        public AccessRight GetAccessRight(bool online)
        {
            return online ? OnlineAccess : OfflineAccess;
        }

        public string GetTypeString()
        {
            return MinValue != null && MaxValue != null ? BaseType + "(" + MinValue + ".." + MaxValue + ")" : BaseType;
        }

        public void SetName(IStringRef name)
        {
            VisibleName = StringRef.Text(name);
        }

        public void SetDescription(IStringRef description)
        {
            Description = StringRef.Text(description);
        }

        /// <summary>Stand-in's own: a deep copy, used when a description's parameter goes into a device.</summary>
        public virtual DataElement Clone()
        {
            var copy = (DataElement)MemberwiseClone();
            copy.Enumeration = new List<EnumerationValue>(Enumeration);
            copy.CustomItems = new CustomItemList();
            copy.CustomItems.AddRange(CustomItems);
            copy.SubElements = new DataElementCollection();
            copy.SubElements.AddRange(SubElements.Select(s => s.Clone()));
            return copy;
        }
    }

    public class DataElementCollection : List<DataElement>, IDataElementCollection
    {
        IDataElement IDataElementCollection.this[int index]
        {
            get { return this[index]; }
        }

        public IDataElement this[string identifier]
        {
            get { return this.FirstOrDefault(e => e.Identifier == identifier); }
        }
    }
}
