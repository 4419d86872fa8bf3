// Stand-in for the host's API: the host's "add object" dialog.
using System;
using System.Windows.Forms;

namespace _3S.CoDeSys.ObjectCommands
{
    /// <summary>Says whether objects of the factory's type may be offered.</summary>
    public delegate bool ValidObjectTypeDelegate(Type factoryType);

    public interface IAddObjectService
    {
        DialogResult Invoke(string stTitle, Guid parentObjectGuid, string stDefaultName, ValidObjectTypeDelegate validObjectType, bool bAllowNoParent);
        /// <summary>The object the last Invoke added.</summary>
        Guid ObjectGuid { get; }
    }
}
