/*
 * Exposes whether the right-hand panel is visible, with change notifications.
 */
using System.ComponentModel;

namespace GardeNor.Frame.Plugin
{
    public interface ILayoutModel : INotifyPropertyChanged
    {
        bool IsRightHandPanelVisible { get; }
    }
}
