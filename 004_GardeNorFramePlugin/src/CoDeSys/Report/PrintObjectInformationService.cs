/*
 * Reports descriptive fields of one project object for printing, looked up by its GUID in a given
 * project. The constructor resolves a meta object stub once, and every public property first
 * checks that stub and returns null when it is missing. Name, full name and type come from the
 * stub or the object manager directly. Version, author, vendor and description reopen the object
 * with GetObjectToRead on each access and branch on whether its type is a device or an application
 * object. The printout description maps the object's kind to a localized text and hands device
 * types to a separate classifier.
 */
using System;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.ApplicationObject;
using _3S.CoDeSys.DeviceObject;

namespace GardeNor.Frame.Plugin.CoDeSys.Report
{
  public class PrintObjectInformationService : IPrintObjectInformationService
  {
    #region Constructors

    /// <summary>
    /// An empty GUID skips the lookup and leaves _metaObjectStub null, so every property of this
    /// instance returns null. The stub is fetched only here, and later reads of name and type use
    /// this one stub.
    /// </summary>
    public PrintObjectInformationService(System.Guid objectGuid, int projectHandle)
    {
      if (objectGuid != Guid.Empty)
      {
        _metaObjectStub = SystemInstances.ObjectMgr.GetMetaObjectStub(projectHandle, objectGuid);
      }
    }

    #endregion //Constructors

    #region IPrintObjectInformationService Members

    public string ObjectName
    {
      get
      {
        // This is the bare name stored on the stub, not the qualified name that ObjectFullName
        // asks the object manager for.
        if (_metaObjectStub != null)
          return _metaObjectStub.Name;

        return null;
      }
    }

    public string ObjectFullName
    {
      get
      {
        // The full name is requested from the object manager by project handle and GUID rather
        // than built from the stub's own name.
        if (_metaObjectStub != null)
          return SystemInstances.ObjectMgr.GetFullName(
            _metaObjectStub.ProjectHandle, _metaObjectStub.ObjectGuid);

        return null;
      }
    }

    public string ObjectType
    {
      get
      {
        if (_metaObjectStub != null)
        {
          Type t = _metaObjectStub.ObjectType;
          // Only the short Type.Name is returned, without its namespace, and
          // GetPrintoutDescription switches on this exact text; for example, a type named
          // TaskObject gives "TaskObject".
          return t.Name;
        }

        return null;
      }
    }

    public string ObjectOpensWith
    {
      get
      {
        if (_metaObjectStub != null)
        {
          // Any exception during the editor lookup is swallowed, and the property falls back to
          // null.
          try
          {
            Type t = _metaObjectStub.ObjectType;
            Type[] t2 = _metaObjectStub.EmbeddedObjectTypes;
            IViewFactoryManager vfm = null;
            // If the engine or its frame is absent, vfm stays null and no editor name is produced.
            if (SystemInstances.Engine != null && SystemInstances.Engine.Frame != null)
            {
              vfm = SystemInstances.Engine.Frame.ViewFactoryManager;
            }
            if (vfm != null)
            {
              // The default editor is chosen from both the object's own type and its embedded
              // object types, and the GUID returned is then resolved to the factory whose Name is
              // reported.
              System.Guid g = vfm.GetDefaultEditorViewFactory(t, t2);
              IEditorViewFactory evf = vfm.GetEditorViewFactory(g);
              if (evf != null)
              {
                return evf.Name;
              }
            }
          }
          catch
          {
          }
        }
        return null;
      }
    }

    public string ObjectVersion
    {
      get
      {
        if (_metaObjectStub != null)
        {
          //Version of a DeviceObject
          if (typeof(IDeviceObject).IsAssignableFrom(_metaObjectStub.ObjectType))
          {
            // Device types are tried first; if the object cannot be read or is not an
            // IDeviceObject, control falls through to the application check below.
            try
            {
              IMetaObject deviceMetaObject = SystemInstances.ObjectMgr.GetObjectToRead(_metaObjectStub.ProjectHandle, _metaObjectStub.ObjectGuid);
              if (deviceMetaObject != null)
              {
                IDeviceObject device = deviceMetaObject.Object as IDeviceObject;
                if (device != null)
                {
                  // The identification's version is returned as is, even when it is null, so a
                  // readable device never falls back to the application branch.
                  return device.DeviceIdentification.Version;
                }
              }
            }
            catch
            {
            }
          }

          //Version of an ApplicationObject
          if (typeof(IApplicationObject).IsAssignableFrom(_metaObjectStub.ObjectType))
          {
            try
            {
              IMetaObject applicationMetaObject = SystemInstances.ObjectMgr.GetObjectToRead(_metaObjectStub.ProjectHandle, _metaObjectStub.ObjectGuid);
              if (applicationMetaObject != null)
              {
                // The property is fetched by the application info GUID, and a property of another
                // type becomes null through the as cast.
                IApplicationInfoObjectProperty infoObject = 
                    applicationMetaObject.GetProperty(GUID_APPLICATIONINFOPROPERTY) as IApplicationInfoObjectProperty;
                    if(infoObject != null)
                    {
                      // ContainsValue guards the key, and a stored value that is not a string
                      // becomes null through the as cast.
                      if (infoObject.ContainsValue("Version"))
                      {
                        return infoObject.GetValue("Version") as string;
                      }
                    }
              }
            }
            catch
            {
            }
          }

        }
        return null;
      }
    }

    public string ObjectAuthor
    {
      get
      {
        if (_metaObjectStub != null)
        {
          //Author of an applicationObject


          if (typeof(IApplicationObject).IsAssignableFrom(_metaObjectStub.ObjectType))
          {
            try
            {
              // Only application objects supply an author here, so devices and every other type
              // yield null.
              IMetaObject applicationMetaObject = SystemInstances.ObjectMgr.GetObjectToRead(_metaObjectStub.ProjectHandle, _metaObjectStub.ObjectGuid);
              if (applicationMetaObject != null)
              {
                IApplicationInfoObjectProperty infoObject = 
                    applicationMetaObject.GetProperty(GUID_APPLICATIONINFOPROPERTY) as IApplicationInfoObjectProperty;
                    if(infoObject != null)
                    {
                      if (infoObject.ContainsValue("Author"))
                      {
                        return infoObject.GetValue("Author") as string;
                      }
                    }
              }
            }
            catch
            {
            }
          }
        }
        return null;
      }
    }

    public string ObjectVendor
    {
      get
      {
        if (_metaObjectStub != null)
        {
          //Vendor of a DeviceObject
          if (typeof(IDeviceObject).IsAssignableFrom(_metaObjectStub.ObjectType))
          {
            try
            {
              IMetaObject deviceMetaObject = SystemInstances.ObjectMgr.GetObjectToRead(_metaObjectStub.ProjectHandle, _metaObjectStub.ObjectGuid);
              if (deviceMetaObject != null)
              {
                IDeviceObject device = deviceMetaObject.Object as IDeviceObject;
                if (device != null)
                {
                  // The vendor comes from DeviceInfo, so only device objects can return a value.
                  return device.DeviceInfo.Vendor;
                }
              }
            }
            catch
            {
            }
          }
        }
        return null;
      }
    }

    public string ObjectDescription
    {
      get
      {
        if (_metaObjectStub != null)
        {
          //Description of a DeviceObject
          if (typeof(IDeviceObject).IsAssignableFrom(_metaObjectStub.ObjectType))
          {
            try
            {
              // This uses the same device-first order as ObjectVersion but reads
              // DeviceInfo.Description instead of identification data.
              IMetaObject deviceMetaObject = SystemInstances.ObjectMgr.GetObjectToRead(_metaObjectStub.ProjectHandle, _metaObjectStub.ObjectGuid);
              if (deviceMetaObject != null)
              {
                IDeviceObject device = deviceMetaObject.Object as IDeviceObject;
                if (device != null)
                {
                  return device.DeviceInfo.Description;
                }
              }
            }
            catch
            {
            }
          }

          //Description of an ApplicationObject
          if (typeof(IApplicationObject).IsAssignableFrom(_metaObjectStub.ObjectType))
          {
            try
            {
              // The application description comes from the same info property as Version and
              // Author, under the key "Description".
              IMetaObject applicationMetaObject = SystemInstances.ObjectMgr.GetObjectToRead(_metaObjectStub.ProjectHandle, _metaObjectStub.ObjectGuid);
              if (applicationMetaObject != null)
              {
                IApplicationInfoObjectProperty infoObject = 
                    applicationMetaObject.GetProperty(GUID_APPLICATIONINFOPROPERTY) as IApplicationInfoObjectProperty;
                    if(infoObject != null)
                    {
                      if (infoObject.ContainsValue("Description"))
                      {
                        return infoObject.GetValue("Description") as string;
                      }
                    }
              }
            }
            catch
            {
            }
          }

        }
        return null;
      }
    }

    public string ObjectPrintoutDescription
    {
      get
      {
        // This delegates to GetPrintoutDescription, which repeats the null check.
        if (_metaObjectStub != null)
          return GetPrintoutDescription();

        return null;
      }
    }

    #endregion //IPrintObjectInformationService Members

    /// <summary>
    /// Picks a localized description text for the object's kind. Devices are recognised by
    /// interface assignability before the name switch, so a type implementing IDeviceObject never
    /// reaches the switch. Other kinds match on the short type name from ObjectType, and an
    /// unlisted name ends at the null return.
    /// </summary>
    private string GetPrintoutDescription()
    {
      if (_metaObjectStub != null)
      {
        //check if given element is a device
        if (typeof(IDeviceObject).IsAssignableFrom(_metaObjectStub.ObjectType))
        {
          return GetDevicePrintoutDescription();
        }

        // For a stub whose type is named GVLObject, ObjectType returns "GVLObject", and the text
        // of the Report:PrintoutDescription_GVLObject_txt resource is returned.
        switch (ObjectType)
        {
          case ("ApplicationObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_ApplicationObject_txt").Text;
          case ("GVLObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_GVLObject_txt").Text;
          case ("PlcLogicObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_PLCLogicObject_txt").Text;
          case ("LibManObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_LibManObject_txt").Text;
          case ("TaskConfigObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_TaskConfigObject_txt").Text;
          case ("TaskObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_TaskObject_txt").Text;
          case ("ExplicitConnector"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_ExplicitConnector_txt").Text;
          case ("DUTObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_DUTObject_txt").Text;
          case ("ExternalFileObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_ExternalFileObject_txt").Text;
          case ("ImagePoolObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_ImagePoolObject_txt").Text;
          case ("InterfaceObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_InterfaceObject_txt").Text;
          case ("InterfaceMethodObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_InterfaceMethodObject_txt").Text;
          case ("POUObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_POUObject_txt").Text;
          case ("TextListObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_TextListObject_txt").Text;
          case ("PropertyObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_PropertyObject_txt").Text;
          case ("PropertyAccessorObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_PropertyAccessorObject_txt").Text;
          case ("ActionObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_ActionObject_txt").Text;
          case ("TransitionObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_TransitionObject_txt").Text;
          case ("TraceObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_TraceObject_txt").Text;
          case ("SymbolConfigObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_SymbolConfigObject_txt").Text;
          case ("VisualManagerObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_VisualManagerObject_txt").Text;
          case ("VisualObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_VisualObject_txt").Text;
          case ("RelocationTableObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_RelocationTableObject_txt").Text;
          case ("DataLogManagerObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_DataLogManagerObject_txt").Text;
          case ("DataLogObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_DataLogObject_txt").Text;
          case ("CustomHiddenMetaObject"):
            // A hidden custom object gets a text only when it is named exactly
            // MachineLayoutPicture; any other name breaks out of the switch and reaches the null
            // return.
            if (_metaObjectStub.Name == "MachineLayoutPicture")
            {
              return new Plugin.Localisation.Loc("Report:PrintoutDescription_MachineLayoutPicture_txt").Text;
            }
            break;
          case ("ProjectInfoObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_ProjectInfoObject_txt").Text;
          case ("WorkspaceObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_WorkspaceObject_txt").Text;
          case ("HMIApplicationObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_HMIApplicationObject_txt").Text;
          case ("CAMObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_CAMObject_txt").Text;
          case ("CNCObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_CNCObject_txt").Text;
          case ("CNCASettings"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_CNCASettings_txt").Text;
          case ("VarPersistentObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_VarPersistentObject_txt").Text;
          case ("GlobalTextListObject"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_GlobalTextListObject_txt").Text;
          case ("POUObjectCheckFunction"):
            return new Plugin.Localisation.Loc("Report:PrintoutDescription_POUObjectCheckFunction_txt").Text;
        }
      }
      return null;
    }

    /// <summary>
    /// Classifies a device by its identification. The controller check comes first, then the HMI
    /// check, then a generic device text, so a device that matches both helpers is reported as a
    /// controller.
    /// </summary>
    private string GetDevicePrintoutDescription()
    {
      if (_metaObjectStub != null)
      {
        //check if given element is a device
        if (typeof(IDeviceObject).IsAssignableFrom(_metaObjectStub.ObjectType))
        {
          // The object is read fresh from the object manager, and a null object or one that does
          // not implement IDeviceObject gives null.
          IMetaObject deviceMetaObject = SystemInstances.ObjectMgr.GetObjectToRead(_metaObjectStub.ProjectHandle, _metaObjectStub.ObjectGuid);
          if (deviceMetaObject != null &&
              deviceMetaObject.Object != null &&
              deviceMetaObject.Object is IDeviceObject)
          {
            IDeviceObject device = deviceMetaObject.Object as IDeviceObject;
            if (device != null)
            {
              if (DeviceObjectHelper.CheckIfControllerDevice(device.DeviceIdentification))
              {
                return new Plugin.Localisation.Loc("Report:PrintoutDescription_ControllerObject_txt").Text;
              }
              else if (DeviceObjectHelper.CheckIfHMIDevice(device.DeviceIdentification))
              {
                return new Plugin.Localisation.Loc("Report:PrintoutDescription_HMIDeviceObject_txt").Text;
              }
              else
              {
                return new Plugin.Localisation.Loc("Report:PrintoutDescription_DeviceObject_txt").Text;
              }
            }
          }
        }
      }
      return null;
    }

    #region Fields

    /// <summary>
    /// This is null when the constructor got an empty GUID or GetMetaObjectStub returned null, and
    /// every property guards on it before use.
    /// </summary>
    private IMetaObjectStub _metaObjectStub;
    /// <summary>
    /// This is the key passed to GetProperty to fetch the application info property that holds the
    /// Version, Author and Description values.
    /// </summary>
    private static Guid GUID_APPLICATIONINFOPROPERTY = new Guid("{86B3EDF4-9DCC-4f07-85B0-CCB2D559C8B0}");

    #endregion //Fields
  }
}
