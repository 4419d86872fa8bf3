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
    }

    public interface ICompileContextCommon
    {
        ISignature GetSignature(Guid objectGuid);
        ISignature[] GetSubSignatures(Guid objectGuid);
    }

    public interface ICompiledPOU
    {
        string Name { get; }

        /// <summary>The body of the POU as a tree of statements and expressions.</summary>
        IStatement ParseTree { get; }
    }

    public interface IPreCompileContext
    {
        /// <summary>The application the context belongs to; Guid.Empty for one of no application.</summary>
        Guid ApplicationGuid { get; }

        ISignature[] AllSignatures { get; }

        /// <summary>The compiled POU of this object, or null.</summary>
        ICompiledPOU GetCompiledPOU(Guid objectGuid);

        /// <summary>Id of the library project the context belongs to; "" for the primary project.</summary>
        string LibraryPath { get; }
        bool IsEmpty();
    }

    public interface ICompileContext
    {
        string[] InstancePaths(ISignature signature, ref IVariable[] inputs, ref ISignature[] outputs);
    }
}
