using System;
using System.Collections.Generic;

using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core;

namespace GardeNor.Frame.Plugin.CoDeSys.Report
{
    /// <summary>
    /// Represents a project item extension for (optional) project object property.
    /// </summary>
    [TypeGuid("{f1dc89c3-f325-43dd-9809-e683fed190ed}")]
    public class ProjectItemReportProperty : IObjectProperty, IComparable
    {

        #region Fields
        
        /// <summary>
        /// GUID for this object.
        /// </summary>
        public static readonly Guid GUID = new Guid("{f1dc89c3-f325-43dd-9809-e683fed190ed}");

        public const string ORDER_PROPERTY = "Order";

        public const string SELECTED_PROPERTY = "Selected";

        /// <summary>
        /// Defaults used by the parameterless constructor: order -1 and selected. The keys here are
        /// the only value names reported for serialization.
        /// </summary>
        private readonly Dictionary<string, object> values = new Dictionary<string, object>() {
                    { ORDER_PROPERTY, -1 },
                    { SELECTED_PROPERTY, true }
                };

        #endregion

        #region Constructor
        
        /// <summary>
        /// Stores a report item's position and selection flag as named serializable values.
        /// </summary>
        public ProjectItemReportProperty(int order, bool selected)
        {
            Order = order;
            Selected = selected;
        }

        public ProjectItemReportProperty()
        {
        }
        
        #endregion

        #region Methods
        
        /// <summary>
        /// Returns the value of the serializable value with the given name.
        /// </summary>
        /// <param name="valueName">[in] name of the value to return</param>
        /// <returns>the value of the serializable value with the given name</returns>
        public object GetSerializableValue(string valueName)
        {
            // An unknown name throws KeyNotFoundException, because the dictionary indexer is used.
            return values[valueName];
        }

        /// <summary>
        /// Sets the value of the serializable value with the given name.
        /// </summary>
        /// <param name="valueName">[in] name of the value to set</param>
        /// <param name="value">[in] value to set</param>
        public void SetSerializableValue(string valueName, object value)
        {
            // Unlike the getter, an unknown name is added as a new entry and will then appear in
            // SerializableValueNames.
            values[valueName] = value;
        }
        
        public void BeforeSerialize()
        {
        }

        public void AfterDeserialize()
        {
        }
        
        #endregion

        #region Properties
        
        /// <summary>
        /// Return now the available names.
        /// </summary>
        public String[] SerializableValueNames
        {
            get
            {
                String[] names = new String[values.Count];
                values.Keys.CopyTo(names, 0);
                return names;
            }
        }

        public int Order
        {
            get
            {
                // Convert is used because a deserialized value may not arrive as a boxed int; a
                // value that cannot convert throws.
                return Convert.ToInt32(values[ORDER_PROPERTY]);
            }
            set
            {
                values[ORDER_PROPERTY] = value;
            }
        }

        /// <summary>
        /// Flag, if the item is selected.
        /// </summary>
        public bool Selected
        {
            get
            {
                return Convert.ToBoolean(values[SELECTED_PROPERTY]);
            }
            set
            {
                values[SELECTED_PROPERTY] = value;
            }
        }
        #endregion

        #region ICloneable Implementation
        
        /// <summary>
        /// Creates a clone of the report property
        /// </summary>
        /// <returns>the copy of the report property</returns>
        public object Clone()
        {
            // Copies only Order and Selected; any other values set through SetSerializableValue
            // are not carried over.
            ProjectItemReportProperty value = new ProjectItemReportProperty(Order, Selected);

            return value;
        }
        
        #endregion

        #region IComparable Implementation
        
        /// <summary>
        /// Compares this class to an given object.
        /// We compare against order only.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(Object obj)
        {
            // Objects of another type, including null, compare as equal, so sorting mixed lists
            // leaves them unordered relative to each other.
            if (obj is ProjectItemReportProperty)
            {
                return Order.CompareTo(((ProjectItemReportProperty)obj).Order);
            }
            
            return 0;
        }
        
        #endregion
    }
}
