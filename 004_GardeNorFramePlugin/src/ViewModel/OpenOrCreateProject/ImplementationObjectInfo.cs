using System;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
    /// <summary>
    /// One implementation language offered for the first POU: its factory guid and display name.
    /// </summary>
    public class ImplementationObjectInfo
    {
        public ImplementationObjectInfo(Guid objectGuid, string name)
        {
            ObjectGuid = objectGuid;
            Name = name;
        }

        public Guid ObjectGuid { get; private set; }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
