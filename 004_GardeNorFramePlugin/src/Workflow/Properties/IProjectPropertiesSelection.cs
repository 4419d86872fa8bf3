namespace GardeNor.Frame.Plugin.Workflow.Properties
{
    /// <summary>
    /// select which object should be shown in the project properties
    /// </summary>
    public interface IProjectPropertiesSelection
    {
        /// <summary>
        /// Each method shows one page of the project properties.
        /// </summary>
        void ShowGeneral();
        void ShowCustomInformation();
        void ShowDescription();
    }
}
