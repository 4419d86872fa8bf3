namespace GardeNor.Frame.Plugin.Workflow
{
    /// <summary>
    /// Some action which saves the actual project
    /// This is coupled with PraUnsavedProjectCloser and PraNeedsProjectToBeSaved
    /// </summary>
    public interface IProjectSaver
    {
        /// <summary>
        /// Callers check this before calling Save, so it must report whether there is unsaved work.
        /// </summary>
        bool NeedsToBeSaved { get; }
        void Save();
    }
}
