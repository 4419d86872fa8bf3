// Stand-in for the host's API: the compiled and precompiled views of an application's code.
using System;

namespace _3S.CoDeSys.Core.LanguageModel
{
    public interface ISignature
    {
        string OrgName { get; }
        Guid ObjectGuid { get; }
    }

    public interface IVariable
    {
        string Name { get; }
    }

    public interface ICompileContextCommon
    {
        ISignature GetSignature(Guid objectGuid);
        ISignature[] GetSubSignatures(Guid objectGuid);
    }

    public interface IPreCompileContext
    {
        /// <summary>Id of the library project the context belongs to; "" for the primary project.</summary>
        string LibraryPath { get; }
        bool IsEmpty();
    }

    public interface ICompileContext
    {
        string[] InstancePaths(ISignature signature, ref IVariable[] inputs, ref ISignature[] outputs);
    }
}
