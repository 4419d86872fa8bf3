/*
 * Defines a hidden CODESYS object type carrying two strings: a localization key for its display
 * name and a key for an auxiliary file. Both are persisted and deep-copied as their storage
 * attributes declare. It refuses every parent and child, cannot be renamed, and exposes no
 * embedded objects or searchable content. Its display name is looked up through Loc on each read,
 * and each instance owns its own LocalUniqueIdGenerator.
 */
namespace GardeNor.Frame.Plugin.CoDeSys.Report
{
	#region USING STATEMENTS

	using System;
	using _3S.CoDeSys.Core.Objects;
	using _3S.CoDeSys.Core;
	using _3S.CoDeSys.Core.Components;
	using System.Windows.Controls;

	#endregion

	[StorageVersion( "3.3.1.50" ), TypeGuid( "{F1EFBCD3-77C4-4dc9-83A6-D2C7D9344925}" )]
	public class CustomHiddenMetaObject : GenericObject2, IObject, IGenericObject, IArchivable, ICloneable, IComparable, IHiddenObject, IHasLocalizedDisplayName
	{
		#region PROPERTIES

		/// <summary>
		/// The name given to DefaultSerialization is the stored key for this field.
		/// </summary>
		[StorageVersion( "3.3.1.50" ), DefaultSerialization( "localizationKeyForDisplayName" ), DefaultDuplication( DuplicationMethod.Deep )]
		private string localizationKeyForDisplayName;
		public string LocalizationKeyForDisplayName
		{
			get
			{
				return localizationKeyForDisplayName;
			}
			set
			{
				localizationKeyForDisplayName = value;
			}
		}

		[StorageVersion( "3.3.1.50" ), DefaultSerialization( "keyForAuxiliaryFile" ), DefaultDuplication( DuplicationMethod.Deep )]
		private string keyForAuxiliaryFile;
		public string KeyForAuxiliaryFile
		{
			get
			{
				return keyForAuxiliaryFile;
			}
			set
			{
				keyForAuxiliaryFile = value;
			}
		}

		#endregion

		#region INTERFACES IMPLEMENTATION

		#region IObject

		public bool AcceptsChildObject( global::System.Type childObjectType )
		{
			return false;
		}

		public bool AcceptsParentObject( IObject parentObject )
		{
			return false;
		}

		public bool CanRename
		{
			get { return false; }
		}

		public bool CheckName( string stName )
		{
			// A null name throws, while an empty or whitespace-only name is rejected by returning
			// false.
			if( stName == null )
			{
				throw new ArgumentNullException( "stName" );
			}
			return stName.Trim().Length > 0;
		}

		public int CheckRelationships( IObject parentObject, IObject[] childObjects )
		{
			return -1;
		}

		public IEmbeddedObject[] EmbeddedObjects
		{
			get { return null; }
		}

		public string GetContentString( ref long nPosition, ref int nLength, bool bWord )
		{
			return null;
		}

		public string GetPositionText( long nPosition )
		{
			return null;
		}

		public void HandleRenamed()
		{
		}

		#endregion

		#region IGenericObject

		public IMetaObject MetaObject
		{
			get;
			set;
		}

		public Guid Namespace
		{
			get { return Guid.Empty; }
		}

		public IUniqueIdGenerator UniqueIdGenerator
		{
			get { return _idGen; }
		}

		#endregion

		#region IHasLocalizedDisplayName

		public string LocalizedDisplayName
		{
			get
			{
				// Resolved anew from the current key on each read.
				Localisation.Loc localTxt = new Localisation.Loc(LocalizationKeyForDisplayName);
				return localTxt.Text;
			}
		}

		#endregion

		#endregion

		#region MEMBERS

		/// <summary>
		/// Created per instance and returned by UniqueIdGenerator, so objects of this type do not
		/// share an id generator.
		/// </summary>
		private readonly IUniqueIdGenerator _idGen = new LocalUniqueIdGenerator();

		#endregion
	}
}
