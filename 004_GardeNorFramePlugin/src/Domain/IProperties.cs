/*
 * Stores and reads string values by key, scoped to a given project.
 */
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.CoDeSys;

namespace GardeNor.Frame.Plugin.Domain
{
    public interface IProperties
    {
        void Put(IProject project, string key, string value);

        string Get(IProject project, string key);
    }
}
