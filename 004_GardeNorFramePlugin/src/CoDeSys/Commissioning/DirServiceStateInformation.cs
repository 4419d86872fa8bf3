/*
 * Immutable wrapper that carries one directory function service reference, set once in the
 * constructor and exposed read-only.
 */
using _3S.CoDeSys.Core.Online;

namespace GardeNor.Frame.Plugin.CoDeSys.Commissioning
{
    internal class DirServiceStateInformation
    {
        readonly IDirectoryFunctionService directoryFunctionService;

        public DirServiceStateInformation(IDirectoryFunctionService dirService)
        {
            this.directoryFunctionService = dirService;
        }

        public IDirectoryFunctionService DirService
        {
            get
            {
                return this.directoryFunctionService;
            }
        }
    }
}
