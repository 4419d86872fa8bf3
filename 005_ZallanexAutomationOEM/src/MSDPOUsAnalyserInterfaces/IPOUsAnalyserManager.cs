// Part of the maker's library Zallanex.Automation.OEM.MSDPOUsAnalyserInterfaces,
// used by the I/O use check of part 001.
using System;

namespace Zallanex.Automation.OEM.MSDPOUsAnalyserInterfaces
{
    /// <summary>
    /// Walks the POUs an application runs. Intialize (spelled so by its callers) starts the walk;
    /// MoveNextPOU moves to the next POU and Current is the POU reached.
    /// </summary>
    public interface IPOUsAnalyserManager
    {
        void Intialize(int projectHandle, Guid application);

        bool MoveNextPOU();

        IAnalysingPOU Current { get; }
    }

    public interface IAnalysingPOU
    {
        string POUName { get; }
    }
}
