/*
 * Static holder for services that the classic view reaches without being handed them.
 * ClassicFrameHost, ProjectService and HelpService stay null until some code assigns them.
 * SwitchKeyHandling starts as a provider that does nothing.
 */
using GardeNor.Frame.Plugin.CoDeSys;

namespace GardeNor.Frame.Plugin.Classic
{
    public static class DoNotUseOnlyNeededForClassicView
    {
        public static IClassicFrameHost ClassicFrameHost;

        /// <summary>
        /// The no-op default means callers can start and stop key handoff before a real provider is
        /// assigned, without checking for null.
        /// </summary>
        private static ISwitchKeyHandlingCustomizationProvider switchKeyHandling = new NullKeyHandling();

        public static ISwitchKeyHandlingCustomizationProvider SwitchKeyHandling
        {
            get { return switchKeyHandling; }
            // Assigning null here replaces the no-op default, and later calls through it would
            // then fail.
            set { switchKeyHandling = value; }
        }

        public static IProjectService ProjectService;
        public static IHelpService HelpService;


        private class NullKeyHandling : ISwitchKeyHandlingCustomizationProvider
        {
            public void StartGivingKeyHandlingToCoDeSys()
            {
            }

            public void StopGivingKeyHandlingToCoDeSys()
            {
            }
        }
    }
}
