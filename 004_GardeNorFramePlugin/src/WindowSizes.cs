using System.Windows;

namespace GardeNor.Frame.Plugin
{
    /// <summary>
    /// Contains general sizes used in the user interface
    /// </summary>
    internal static class WindowSizes
    {
        /// <summary>
        /// Describe how tall the user interface is for an item which is at the top position
        /// </summary>
        public static readonly GridLength HeightOfTopMostArea = new GridLength(70.0);

        /// <summary>
        /// The grid row for the workflow bar is 10 units taller than this, which gives 50.
        /// </summary>
        public static readonly double MaxHeightOfWorkflowBarElements = 40.0;

        /// <summary>
        /// For example, 40 + 10 = 50.
        /// </summary>
        public static readonly GridLength MaxHeightOfWorkflowBarElementsGridLength = new GridLength(WindowSizes.MaxHeightOfWorkflowBarElements + 10.0);
    }
}
