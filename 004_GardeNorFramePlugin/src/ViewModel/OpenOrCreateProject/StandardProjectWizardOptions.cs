using System;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
    /// <summary>
    /// The choices of the last standard project wizard run (device and implementation language),
    /// from which the next run starts while the frame is open.
    /// </summary>
    public static class StandardProjectWizardOptions
    {
        public static string DeviceId { get; set; }

        public static int DeviceType { get; set; }

        public static Guid ImplementationObjectFactory { get; set; }
    }
}
