// Stand-in for the host's API: a project opened in the engine.
using System;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.Core
{
    public delegate void ProjectChangedEventHandler(IProject project);

    public interface IProject
    {
        event ProjectChangedEventHandler PathChanged;
        event ProjectChangedEventHandler DirtyChanged;

        int Handle { get; }
        /// <summary>The project's id, as library paths of compile contexts name it.</summary>
        string Id { get; }
        string Path { get; set; }
        bool Dirty { get; }
        bool Primary { get; }
        Guid ActiveApplication { get; set; }
        ISVNode[] SelectedSVNodes { get; set; }
        void SelectSVNode(ISVNode node, bool bSelect);
        bool Save();
        void SetDirty();
        void Close();
        bool HasAttribute(Guid attribute);
    }
}
