/*
 * Adapts a CODESYS device connector to the plugin's connector interfaces. The constructor records
 * the owning device's object GUID and project handle. Parameter reads and edits later fetch the
 * device again by those two values through the object manager. Reads use GetObjectToRead and
 * return new ParameterElement wrappers on every access. Writes use GetObjectToModify, change a
 * parameter on the returned object and commit it with SetObject. Capacity and insert checks go to
 * the connector's adapters and, where the connector implements them, to the IConnector7 and
 * IExplicitConnector interfaces.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using GardeNor.Frame.Plugin.Domain.Configuration;

namespace GardeNor.Frame.Plugin.CoDeSys
{
    public class InternalConnector : IExplicitAndImplicitConnector, IConnector
    {
        private readonly _3S.CoDeSys.DeviceObject.IConnector coDeSysConnector;
        private Image connectorImage;
        private readonly Guid deviceGuidItBelongsTo;
        /// <summary>
        /// Captured once at construction, like deviceGuidItBelongsTo; together they are the key
        /// pair for every object manager lookup here.
        /// </summary>
        private int projectHandle;

        public InternalConnector(_3S.CoDeSys.DeviceObject.IConnector connector)
        {
            coDeSysConnector = connector;
            IDeviceObject parentDevice = coDeSysConnector.GetDeviceObject();
            deviceGuidItBelongsTo = parentDevice.MetaObject.ObjectGuid;
            projectHandle = coDeSysConnector.GetDeviceObject().MetaObject.ProjectHandle;
        }

        public string Name {
            get { return coDeSysConnector.VisibleInterfaceName; }
        }

        public int ConnectorID {
            get { return coDeSysConnector.ConnectorId; }
        }

        public string InterfaceName {
            get { return coDeSysConnector.Interface; }
        }

        /// <summary>
        /// Builds a new list on each read. It stays empty unless the connector implements
        /// IConnector7, in which case each additional interface is added via ToString.
        /// </summary>
        public List<String> AdditionalInterfaces {
            get {
                List<String> allInterfaces = new List<string>();
                IConnector7 coDeSysConnector7 = coDeSysConnector as IConnector7;
                if (coDeSysConnector7 != null)
                {
                    foreach (var iface in coDeSysConnector7.AdditionalInterfaces)
                    {
                        allInterfaces.Add(iface.ToString());
                    }
                }
                return allInterfaces;
            }
        }

        public ICollection<IParameterElement> ParameterCollection { 
            get { return GetParametersFromCoDeSysConnector(); }
        }

        /// <summary>
        /// Counts modules across all adapters against the MaxDevices of the last IVarAdapter seen.
        /// Example: adapters holding 2 and 1 modules with MaxDevices 4 give 4 &gt; 3, so true; with
        /// MaxDevices 3 the result is false. With no IVarAdapter there is no limit, and the result
        /// is true.
        /// </summary>
        public bool IsPossibleToAddFurtherDevices {
            get {
                int modulesCount = 0;
                int? maxDevices = null;
                foreach (IAdapter adapter in coDeSysConnector.Adapters)
                {
                    modulesCount += adapter.ModulesCount;

                    if (adapter is IVarAdapter)
                    {
                        maxDevices = ((IVarAdapter)adapter).MaxDevices;
                    }
                }
                if (maxDevices == null)
                    return true;
                return maxDevices > modulesCount;
            }
        }

        public bool PossibleInterfacesForInsert {
            get
            {
                if (coDeSysConnector != null && coDeSysConnector is IExplicitConnector)
                {
                    // True only when the explicit connector reports at least one interface; a null
                    // or empty array gives false.
                    String[] list = (coDeSysConnector as IExplicitConnector).GetPossibleInterfacesForInsert(0);

                    return list != null && list.Length > 0;
                }
                return false;
            }
        }

        /// <summary>
        /// Goes through GetObjectToModify so the change can be committed. The matching connector in
        /// the returned device is found by ConnectorId, and its parameter by the identifier
        /// converted to a long. SetObject then writes the whole device back.
        /// </summary>
        public void SetParameterValue(IParameterElement parameterToSet, String newParameterValue) {
            IDeviceObject parentDevice = coDeSysConnector.GetDeviceObject();
            IMetaObject deviceMeta = SystemInstances.ObjectMgr.GetObjectToModify(parentDevice.MetaObject.ProjectHandle, parentDevice.MetaObject.ObjectGuid);
            IParameterSet parameterSet = null;
            foreach (_3S.CoDeSys.DeviceObject.IConnector connector in ((IDeviceObject)deviceMeta.Object).Connectors)
            {
                if (connector.ConnectorId == coDeSysConnector.ConnectorId)
                {
                    parameterSet = connector.HostParameterSet;
                    break;
                }
            }
            IParameter parameter = parameterSet.GetParameter(Convert.ToInt64(parameterToSet.Identifier));
            parameter.Value = newParameterValue;
            SystemInstances.ObjectMgr.SetObject(deviceMeta, true, null);
        }

        /// <summary>
        /// Created on first read and reused for the life of this instance.
        /// </summary>
        public Image ConnectorImage {
            get {
                if (connectorImage == null)
                {
                    connectorImage = CreateImage();
                }
                return connectorImage;
            }
        }

        public Guid DeviceGuidItBelongsTo {
            get { return deviceGuidItBelongsTo; }
        }

        /// <summary>
        /// Returns the same GUID as DeviceGuidItBelongsTo.
        /// </summary>
        public Guid ConnectorGuid {
            get { return deviceGuidItBelongsTo; }
        }
        
        public int ProjectHandle {
            get { return projectHandle; }
        }

        /// <summary>
        /// Does nothing unless both parameters share an identifier. Unlike SetParameterValue, the
        /// connector inside the device is matched by interface name, so the first connector with
        /// that interface wins. For a parameter with sub-elements, each source sub-element's value
        /// is copied onto the target sub-element with the same identifier, and unmatched ones are
        /// left untouched. A parameter without sub-elements gets the top-level value.
        /// </summary>
        public void CopyParameterValue(IParameterElement parameterToSet, IParameterElement parameterToCopyFrom)
        {
            if (parameterToSet.Identifier.Equals(parameterToCopyFrom.Identifier))
            {
                IMetaObject metaObject = SystemInstances.ObjectMgr.GetObjectToModify(ProjectHandle, DeviceGuidItBelongsTo);
                IParameterSet parameterSet = null;
                if (metaObject.Object is IDeviceObject)
                {
                    IDeviceObject parentDevice = (IDeviceObject)metaObject.Object;
                    foreach (_3S.CoDeSys.DeviceObject.IConnector connector in parentDevice.Connectors)
                    {
                        if (connector.Interface.Equals(InterfaceName))
                        {
                            parameterSet = connector.HostParameterSet;
                            break;
                        }
                    }
                }
                else
                {
                    // When the object is not a device, it is cast to a connector and that
                    // connector's own host parameter set is used.
                    parameterSet = (metaObject.Object as _3S.CoDeSys.DeviceObject.IConnector).HostParameterSet;
                }

                if (parameterSet != null)
                {
                    IParameter coDeSysParameter = parameterSet.GetParameter(Convert.ToInt64(parameterToSet.Identifier));
                    if (coDeSysParameter.SubElements.Count > 0)
                    {
                        foreach (IParameterDataElement subElement in parameterToCopyFrom.SubElements)
                        {
                            foreach (IDataElement coDeSysSubElement in coDeSysParameter.SubElements)
                            {
                                if (coDeSysSubElement.Identifier.Equals(subElement.Identifier))
                                {
                                    coDeSysSubElement.Value = subElement.Value;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        coDeSysParameter.Value = parameterToCopyFrom.Value;
                    }
                }
                // Committed even when no parameter set was found.
                SystemInstances.ObjectMgr.SetObject(metaObject, true, null);
            }
        }

        public ConnectorRole connectorRole {
            get { return coDeSysConnector.ConnectorRole; }
        }

        /// <summary>
        /// Backs ParameterCollection, so each read builds a fresh collection from the current
        /// stored state. The device is only read here. Its connector is matched by interface name,
        /// as in CopyParameterValue, and an object that is not a device falls back to this
        /// connector's own parameter set. An unmatched interface leaves the collection empty.
        /// </summary>
        private ICollection<IParameterElement> GetParametersFromCoDeSysConnector()
        {
            ICollection<IParameterElement> parameterCollection = new Collection<IParameterElement>();
            IParameterSet parameterSet = null;

            IMetaObject metaObject = SystemInstances.ObjectMgr.GetObjectToRead(ProjectHandle, DeviceGuidItBelongsTo);
            if (metaObject.Object is IDeviceObject)
            {
                IDeviceObject parentDevice = (IDeviceObject)metaObject.Object;
                foreach (_3S.CoDeSys.DeviceObject.IConnector connector in parentDevice.Connectors)
                {
                    if (connector.Interface.Equals(InterfaceName))
                    {
                        parameterSet = connector.HostParameterSet;
                        break;
                    }
                }
            }
            else
            {
                parameterSet = coDeSysConnector.HostParameterSet;
            }

            if (parameterSet != null)
            {
                foreach (IDataElement element in parameterSet)
                {

                    // Each enumerated element is looked up again by its identifier as a long, so
                    // the wrapper receives the IParameter; null results are skipped.
                    IParameter coDeSysParameter = parameterSet.GetParameter(Convert.ToInt64(element.Identifier));
                    if (coDeSysParameter != null)
                    {
                        parameterCollection.Add(new ParameterElement(coDeSysParameter, coDeSysConnector.Interface));
                    }
                }
            }

            return parameterCollection;
        }

        /// <summary>
        /// Loads the bitmap from the plugin assembly's resources through a pack URI.
        /// </summary>
        private static Image CreateImage()
        {
            Image image = new Image();
            BitmapImage src = new BitmapImage();
            src.BeginInit();
            src.UriSource = new Uri("pack://application:,,,/GardeNor.Frame.Plugin;component/Resources/Connector.bmp");
            src.EndInit();
            image.Source = src;
            return image;
        }
    }
}
