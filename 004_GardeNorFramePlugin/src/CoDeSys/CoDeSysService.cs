using System;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.CoDeSys
{
	/// <summary>
	/// Writes parameter values into the devices of one project. The parameter is looked up on the
	/// target device by its identifier, in the parameter set of the connector it belongs to (the
	/// device's own set when it names no connector), so a value read on one device can be written
	/// to another device of the same kind.
	/// </summary>
	public class CoDeSysService : ICoDeSysService
	{
		private readonly IProject project;

		public CoDeSysService(IProject project)
		{
			this.project = project;
		}

		public void SetParameterValueObjectInDevice(IDeviceModel deviceModel, IParameterValueObject parameterToSet, string newParameterValue)
		{
			SetParameterValue(deviceModel.ObjectGuid, parameterToSet, newParameterValue);
		}

		public void SetParameterValueObjectInConnector(IConnectionPort connectionPort, IParameterValueObject parameterToSet, string newParameterValue)
		{
			SetParameterValue(connectionPort.DeviceGuidItBelongsTo, parameterToSet, newParameterValue);
		}

		/// <summary>
		/// The device is checked out for modification and always handed back, so a failed lookup
		/// leaves it unchanged.
		/// </summary>
		private void SetParameterValue(Guid deviceGuid, IParameterValueObject parameterToSet, string newParameterValue)
		{
			IMetaObject metaObject = project.GetObjectToModify(deviceGuid);
			try
			{
				IParameterSet parameterSet = GetParameterSet((IDeviceObject)metaObject.Object, parameterToSet.ConnectorInterfaceNameThisParameterBelongsTo);
				GetDataElement(parameterSet, parameterToSet).Value = newParameterValue;
			}
			finally
			{
				project.SetModifiedObject(metaObject);
			}
		}

		private static IParameterSet GetParameterSet(IDeviceObject device, string connectorInterfaceName)
		{
			if (string.IsNullOrEmpty(connectorInterfaceName))
				return device.DeviceParameterSet;

			foreach (_3S.CoDeSys.DeviceObject.IConnector connector in device.Connectors)
			{
				if (connector.Interface == connectorInterfaceName)
					return connector.HostParameterSet;
			}
			throw new InvalidOperationException("The device has no connector " + connectorInterfaceName);
		}

		/// <summary>
		/// A sub-element is found below its parent parameter; anything else is a parameter of the
		/// set itself.
		/// </summary>
		private static IDataElement GetDataElement(IParameterSet parameterSet, IParameterValueObject parameterToSet)
		{
			var dataElement = parameterToSet as IParameterDataElement;
			if (dataElement != null && !string.IsNullOrEmpty(dataElement.ParentParameterIdentifier))
			{
				IDataElement subElement = GetParameter(parameterSet, dataElement.ParentParameterIdentifier).SubElements[dataElement.Identifier];
				if (subElement == null)
					throw new InvalidOperationException("The parameter " + dataElement.ParentParameterIdentifier + " has no element " + dataElement.Identifier);
				return subElement;
			}
			return GetParameter(parameterSet, parameterToSet.Identifier);
		}

		private static IParameter GetParameter(IParameterSet parameterSet, string identifier)
		{
			IParameter parameter = parameterSet.GetParameter(Convert.ToInt64(identifier));
			if (parameter == null)
				throw new InvalidOperationException("The device has no parameter " + identifier);
			return parameter;
		}
	}
}
