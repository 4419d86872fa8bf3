/*
 * Contract for a connector that extends IConnector with its owning device guid, its own guid and
 * numeric ID, the project handle, an image and its role. CopyParameterValue takes the target
 * parameter first and the source second.
 */
using System;
using System.Windows.Controls;
using _3S.CoDeSys.DeviceObject;
using GardeNor.Frame.Plugin.CoDeSys;

namespace GardeNor.Frame.Plugin.Domain.Configuration
{
    public interface IExplicitAndImplicitConnector : CoDeSys.IConnector
    {
        Image ConnectorImage { get; }

        Guid DeviceGuidItBelongsTo { get; }

        Guid ConnectorGuid { get; }

        int ProjectHandle { get; }

        int ConnectorID { get; }

        void CopyParameterValue(IParameterElement parameterToSet, IParameterElement parameterToCopyFrom);

        ConnectorRole connectorRole { get; }
    }
}
