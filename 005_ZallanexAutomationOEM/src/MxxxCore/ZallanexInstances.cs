// Part of the maker's library Zallanex.Automation.OEM.MxxxCore.
namespace Zallanex.Automation.OEM.MxxxCore
{
    /// <summary>The shared instances of the maker's core library.</summary>
    public static class ZallanexInstances
    {
        private static readonly ModulesConfiguration _modulesConfiguration = new ModulesConfiguration();

        public static ModulesConfiguration ModulesConfiguration
        {
            get { return _modulesConfiguration; }
        }
    }
}
