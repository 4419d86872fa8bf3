/*
 * Keeps one selected flag as an object property that meta objects carry under a fixed GUID,
 * archived as a single named value holding the flag's Boolean text. GetSerializableValue and
 * SetSerializableValue round-trip that text; static helpers look the property up on a meta object,
 * returning either the typed instance or just the flag with a false default.
 */
using System;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;


namespace GardeNor.Frame.Plugin.CoDeSys.Properties
{
    [TypeGuid("{F5B3F8C7-7F27-4049-8CCE-8443CD88B9E0}")]
	public class ProjectInformationSelectedProperty : IObjectProperty, IComparable
	{
		public const string SELECTED_PROPERTY = "Selected";
		/// <summary>
		/// Must match the TypeGuid attribute value, since the meta object lookups below use it as
		/// the property key.
		/// </summary>
		public static readonly System.Guid GUID = new System.Guid("{F5B3F8C7-7F27-4049-8CCE-8443CD88B9E0}");

		private bool m_bSelected;

		public ProjectInformationSelectedProperty()
		{
			this.Selected = false;
		}
			
		public ProjectInformationSelectedProperty(bool selected)
		{
			this.Selected = selected;
		}
		
		public bool Selected
		{
			get 
			{
				return m_bSelected;
			}
			set 
			{
				m_bSelected = value;
			}
		}
		
		# region IArchivable Members

		public object GetSerializableValue(string stValueName)
		{
			if(SELECTED_PROPERTY.Equals(stValueName))
			{
				return this.Selected.ToString();
			}
			return null;
		}

		public void SetSerializableValue(string stValueName, object value)
		{
			if(SELECTED_PROPERTY.Equals(stValueName))
			{
				// Accepts any text Boolean.Parse takes, so the "True" or "False" written by
				// GetSerializableValue round-trips; other value names are ignored.
				this.Selected = Boolean.Parse(value.ToString());
			}
		}

		public void BeforeSerialize() {}

		public void AfterDeserialize() {}

		public string[] SerializableValueNames
		{
			get
			{
				return new string[] 
				{
					ProjectInformationSelectedProperty.SELECTED_PROPERTY
				};
			}
		}

		#endregion
		
		# region ICloneable Members

		public object Clone()
		{
			return new ProjectInformationSelectedProperty(this.Selected);
		}

		# endregion
		
		# region IComparable Members

		public int CompareTo(object obj)
		{
			// Orders false before true; any other object, including null, compares as equal.
			if(obj is ProjectInformationSelectedProperty)
				return this.Selected.CompareTo(((ProjectInformationSelectedProperty)obj).Selected);
			else
				return 0;
		}

		# endregion
		
		public static ProjectInformationSelectedProperty GetSelectedPropertyFromMetaObject(IMetaObject metaObject)
		{
			IObjectProperty property = metaObject.GetProperty(ProjectInformationSelectedProperty.GUID);
			if(property is ProjectInformationSelectedProperty)
				return (ProjectInformationSelectedProperty)property;
			return null;
		}
		
		public static bool GetSelectedPropertyValueFromMetaObject(IMetaObject metaObject)
		{
			IObjectProperty property = metaObject.GetProperty(ProjectInformationSelectedProperty.GUID);
			// Matching by type name rather than with is also accepts a same-named class that a
			// cast would reject, and reading through IArchivable avoids that cast.
			if (property != null && property.GetType().Name.Equals("ProjectInformationSelectedProperty"))
			{
				// this nasty less convenient double converting because of backwards compatibility
				return Boolean.TrueString.Equals(property.GetSerializableValue(SELECTED_PROPERTY));
			}
			return false;
		}
	}
}
