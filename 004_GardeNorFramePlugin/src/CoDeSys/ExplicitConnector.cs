/*
 * Adapts a CODESYS connector object, reached through its meta object, to the plugin's connector
 * interfaces. The read properties cast the stored meta object's Object to the device connector and
 * read from it on each access. The two parameter-writing methods instead fetch a modifiable copy
 * with GetObjectToModify, change parameter values on it and hand it back with SetObject.
 * Parameters are exposed as ParameterElement wrappers built on each read of ParameterCollection.
 */
namespace GardeNor.Frame.Plugin.CoDeSys
{
	#region USING STATEMENTS

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Windows.Controls;
	using System.Windows.Media.Imaging;
	using _3S.CoDeSys.Core.Objects;
	using _3S.CoDeSys.Core;
	using _3S.CoDeSys.DeviceObject;

	#endregion

	public class ExplicitConnector : Domain.Configuration.IExplicitAndImplicitConnector, IConnector
	{
		#region MEMBERS

		private readonly IMetaObject metaObject;
		private Image connectorImage;

		#endregion

		#region CONSTRUCTORS

		public ExplicitConnector( IMetaObject metaObject )
		{
			this.metaObject = metaObject;
		}

		#endregion

		#region PROPERTIES

		public string Name
		{
			get
			{
				return metaObject.Name;
			}
		}

		public int ConnectorID
		{
			get
			{
				// Throws InvalidCastException if the meta object does not wrap a device connector;
				// the other connector properties use the same direct cast.
				return ( ( _3S.CoDeSys.DeviceObject.IConnector )metaObject.Object ).ConnectorId;
			}
		}

		public Image ConnectorImage
		{
			get
			{
				// Created on first access, then cached for the lifetime of this wrapper.
				if ( connectorImage == null )
				{
					connectorImage = CreateImage();
				}

				return connectorImage;
			}
		}

		public Guid DeviceGuidItBelongsTo
		{
			get
			{
				return metaObject.ParentObjectGuid;
			}
		}

		public Guid ConnectorGuid
		{
			get
			{
				return metaObject.ObjectGuid;
			}
		}

		public string InterfaceName
		{
			get
			{
				return ( ( _3S.CoDeSys.DeviceObject.IConnector )metaObject.Object ).Interface;
			}
		}

		public List<string> AdditionalInterfaces
		{
			get
			{
				List<string> additionalInterfaces = new List<string>();
				// A connector that does not implement IConnector7 reports an empty list, not null.
				IConnector7 connector7 = metaObject.Object as IConnector7;

				if ( connector7 != null )
				{
					ICollection<ConnectorInterface> interfaces = connector7.AdditionalInterfaces;

					foreach ( ConnectorInterface connectorInterface in interfaces )
					{
						additionalInterfaces.Add( connectorInterface.ToString() );
					}
				}

				return additionalInterfaces;
			}
		}

		public bool IsPossibleToAddFurtherDevices
		{
			get
			{
				_3S.CoDeSys.DeviceObject.IConnector connector = ( _3S.CoDeSys.DeviceObject.IConnector ) metaObject.Object;

				int numberOfModules = 0;
				int? maxDevices = null;

				// Modules are summed over every adapter, but only the last IVarAdapter seen
				// supplies the limit, and with no IVarAdapter the connector counts as unlimited;
				// e.g. MaxDevices 4 with 3 modules gives true, with 4 modules false.
				foreach( IAdapter adapter in connector.Adapters )
				{
					numberOfModules += adapter.ModulesCount;

					// Locate IVarAdapter object and retrieve maxDevices
					if( adapter is IVarAdapter )
					{
						maxDevices = ( (IVarAdapter ) adapter ).MaxDevices;
					}
				}

				if ( maxDevices == null )
				{
					return true;
				}

				return maxDevices > numberOfModules && maxDevices != null;
			}
		}

		public bool PossibleInterfacesForInsert
		{
			get
			{
				// we need to check if the der device can accept children
				IObject obj = metaObject.Object;

				if( obj != null && obj is IExplicitConnector )
				{
					// True only when at least one insertable interface is returned for argument 0;
					// a null or empty array gives false, as does an object that is not an explicit
					// connector.
					string[] strValue = ( ( IExplicitConnector ) obj ).GetPossibleInterfacesForInsert( 0 );
					return strValue != null && strValue.Length > 0;
				}
				return false;
			}
		}

		public ICollection<IParameterElement> ParameterCollection
		{
			get
			{
				// Rebuilt from the current parameter set on every read.
				return GetParametersFromCoDeSysConnector();
			}
		}

		public void SetParameterValue( IParameterElement parameterToSet, string newParameterValue )
		{
			// The identifier is converted to long to find the parameter in the modifiable copy,
			// which is then handed back with SetObject.
			IMetaObject metaObject = SystemInstances.ObjectMgr.GetObjectToModify( this.metaObject.ProjectHandle, this.metaObject.ObjectGuid );
			IParameterSet parameterSet = ( ( _3S.CoDeSys.DeviceObject.IConnector ) metaObject.Object ).HostParameterSet;
			IParameter parameter = parameterSet.GetParameter( Convert.ToInt64( parameterToSet.Identifier ) );
			parameter.Value = newParameterValue;
			SystemInstances.ObjectMgr.SetObject( metaObject, true, null );
		}

		public int ProjectHandle
		{
			get
			{
				return metaObject.ProjectHandle;
			}
		}

		public void CopyParameterValue( IParameterElement parameterToSet, IParameterElement parameterToCopyFrom )
		{
			// Does nothing when the two parameters have different identifiers.
			if ( parameterToSet.Identifier.Equals( parameterToCopyFrom.Identifier ) )
			{
				IMetaObject metaObject = SystemInstances.ObjectMgr.GetObjectToModify( this.metaObject.ProjectHandle, this.metaObject.ObjectGuid );
				IParameterSet parameterSet = ( ( _3S.CoDeSys.DeviceObject.IConnector ) metaObject.Object ).HostParameterSet;
				IParameter parameter = parameterSet.GetParameter( Convert.ToInt64( parameterToSet.Identifier ) );
				if ( parameter.SubElements.Count > 0 )
				{
					// Each source sub-element is copied to the first target sub-element with the
					// same identifier; unmatched source entries are ignored and unmatched targets
					// keep their values.
					foreach ( IParameterDataElement pde in parameterToCopyFrom.SubElements )
					{
						foreach ( IDataElement de in parameter.SubElements )
						{
							if ( de.Identifier.Equals( pde.Identifier ) )
							{
								de.Value = pde.Value;
								break;
							}
						}
					}
				}
				else
				{
					// A parameter without sub-elements takes the source's single value instead.
					parameter.Value = parameterToCopyFrom.Value;
				}
				SystemInstances.ObjectMgr.SetObject( metaObject, true, null );
			}
		}

		public ConnectorRole connectorRole
		{
			get
			{
				return ( ( _3S.CoDeSys.DeviceObject.IConnector ) metaObject.Object ).ConnectorRole;
			}
		}

		#endregion

		#region PRIVATE METHODS

		private ICollection<IParameterElement> GetParametersFromCoDeSysConnector()
		{
			ICollection<IParameterElement> list = new Collection<IParameterElement>();

			_3S.CoDeSys.DeviceObject.IConnector connector = metaObject.Object as _3S.CoDeSys.DeviceObject.IConnector;

			if ( connector != null )
			{
				IParameterSet parameterSet = connector.HostParameterSet;

				// Each element is looked up again by identifier as an IParameter, null results are
				// skipped, and every wrapper carries the connector's interface name.
				foreach ( IDataElement prmt in parameterSet )
				{
					IParameter parameter = parameterSet.GetParameter( Convert.ToInt64( prmt.Identifier ) );
					if ( parameter != null )
					{
						list.Add( new ParameterElement( parameter, connector.Interface ) );
					}

				}
			}

			return list;
		}

		private static Image CreateImage()
		{
			Image _image = new Image();
			BitmapImage imageSource = new BitmapImage();
			// BeginInit and EndInit must bracket the UriSource assignment; the bitmap comes from
			// the plugin assembly through the pack URI.
			imageSource.BeginInit();
			imageSource.UriSource = new Uri( "pack://application:,,,/GardeNor.Frame.Plugin;component/Resources/Connector.bmp" );
			imageSource.EndInit();
			_image.Source = imageSource;
			return _image;
		}

		#endregion
	}
}
