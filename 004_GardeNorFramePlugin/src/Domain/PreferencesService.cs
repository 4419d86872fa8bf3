/*
 * Exposes the application's StopGatewayOnExit setting through IPreferencesService, under a fixed
 * type GUID.
 */
using _3S.CoDeSys.Core.Components;
using GardeNor.Frame.Plugin.Properties;
using GardeNor.Plugin.Interfaces;

namespace GardeNor.Frame.Plugin.Domain
{
    [TypeGuid("{E4A8AD33-50A5-4004-8A57-FF7060AC290B}")]
    public class PreferencesService : IPreferencesService
    {
        #region IPreferencesService Member

        public bool StopGatewayOnExit 
        {
            get 
            {
                // The setting is read on each access, so a changed in-memory setting is seen
                // without recreating the service.
                return Settings.Default.StopGatewayOnExit;
            }
        }

        #endregion
    }
}
