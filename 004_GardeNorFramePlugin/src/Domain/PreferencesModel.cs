/*
 * Keeps an editable copy of the user preferences for the preferences dialog. The constructor reads
 * the preferred path from the special-paths service and four values from Settings.Default, and the
 * dialog's bindings then change only this copy. SaveSettings writes each value back only where it
 * differs from the stored one. A changed path is also passed to OptionService as the project
 * extraction location. ShowOptionsDialog hands straight over to the system engine.
 */
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Properties;
using GardeNor.Frame.Plugin.Util;

namespace GardeNor.Frame.Plugin.Domain
{
    public class PreferencesModel
    {
        private readonly ISpecialPaths specialPaths;
        private readonly ISystemEngine systemEngine;

        public PreferencesModel(ISpecialPaths specialPaths, ISystemEngine systemEngine)
        {
            this.specialPaths = specialPaths;
            this.systemEngine = systemEngine;
            // Values are read once here, so changes made elsewhere afterwards are not seen until a
            // new model is built.
            PreferredPath = specialPaths.PreferredPath;
            OnlinePollingIntervall = Settings.Default.OnlinePollingIntervall;
            RoutingGridCellSize = Settings.Default.RoutingGridCellSize;
            TimeoutForRouting = Settings.Default.TimeoutForRouting;
            StopGatewayOnExit = Settings.Default.StopGatewayOnExit;
        }

        public int RoutingGridCellSize { get; set; }

        public string PreferredPath { get; set; }
        public int OnlinePollingIntervall { get; set; }

        public int TimeoutForRouting { get; set; }

        public bool StopGatewayOnExit { get; set; }

        public void SaveSettings()
        {
            // Comparing first means OptionService is called only when the path really changed.
            if (specialPaths.PreferredPath != PreferredPath)
            {
                specialPaths.PreferredPath = PreferredPath;
                OptionService.SetExtractProjectLocationOption(PreferredPath);
            }

            if (Settings.Default.OnlinePollingIntervall != OnlinePollingIntervall)
                Settings.Default.OnlinePollingIntervall = OnlinePollingIntervall;

            if (Settings.Default.RoutingGridCellSize != RoutingGridCellSize)
                Settings.Default.RoutingGridCellSize = RoutingGridCellSize;

            if (Settings.Default.TimeoutForRouting != TimeoutForRouting)
                Settings.Default.TimeoutForRouting = TimeoutForRouting;

            if (Settings.Default.StopGatewayOnExit != StopGatewayOnExit)
                Settings.Default.StopGatewayOnExit = StopGatewayOnExit;
        }

        public void ShowOptionsDialog()
        {
            systemEngine.ShowOptionsDialog();
        }
    }
}
