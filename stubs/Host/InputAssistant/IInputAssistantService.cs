// Stand-in for the host's API: the input assistant, a dialog in which the user picks an item
// (e.g. a program) from the categories handed in.
using System;
using System.Windows.Forms;

namespace _3S.CoDeSys.InputAssistant
{
    [Flags]
    public enum CategoryFlags
    {
        None = 0,
        Browsable = 1
    }

    public interface IInputAssistantCategory
    {
        string Name { get; set; }
    }

    public interface IInputAssistantCategory2 : IInputAssistantCategory
    {
        void SetFlag(CategoryFlags flag, bool value);
    }

    /// <summary>The category offering the POUs of an application, of the given kinds.</summary>
    public interface IPOUsInputAssistantCategory : IInputAssistantCategory
    {
        _3S.CoDeSys.Core.LanguageModel.Operator[] POUTypes { get; set; }
    }

    public interface IInputAssistantService
    {
        /// <summary>Shows the dialog; returns the chosen item's path, or null when cancelled.</summary>
        string Invoke(IInputAssistantCategory[] categories, object initialCategory, object initialText, object filter,
            object history, object options, int projectHandle, Guid applicationGuid, IWin32Window owner);
    }
}
