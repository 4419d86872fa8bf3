// Part of the maker's library Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces.
using _3S.CoDeSys.DeviceEditor;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces
{
    /// <summary>Rules of a controller's own parameters; the editor calls Initialize first.</summary>
    public interface IControllerParameterRules : IBaseDeviceParameterRules
    {
        void Initialize(IDeviceEditorFrame deviceEditorFrame);
    }

    /// <summary>Rules of the parameters of one variable of a hardware object; the editor calls Initialize first.</summary>
    public interface IHardwareObjectParameterRules : IBaseDeviceParameterRules
    {
        void Initialize(IHardwareObjectEditorFrame hardwareEditorFrame, int counter);
    }
}
