namespace GardeNor.Frame.Plugin.ViewModel.MachineWorkflows
{
    /// <summary>
    /// Device type ids of the controllers whose firmware is not updated from the firmware list.
    /// </summary>
    public enum DeviceTypeCodes
    {
        ControllerHMType = 4096,
        ControllerHType = 4101,
        // No file here names this id; it is kept outside the ids the frame knows (DeviceTypes).
        ControllerML200Type = 4103
    }
}
