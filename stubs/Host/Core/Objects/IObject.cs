// Stand-in for the host's API: the content of a project object (device, application, task, ...).
using System;

namespace _3S.CoDeSys.Core.Objects
{
    public interface IObject
    {
        IMetaObject MetaObject { get; set; }

        bool CanRename { get; }

        /// <summary>Objects embedded in this one; null or empty for none.</summary>
        IEmbeddedObject[] EmbeddedObjects { get; }

        bool AcceptsChildObject(Type childObjectType);

        bool AcceptsParentObject(IObject parentObject);

        bool CheckName(string stName);

        /// <summary>How many relationship constraints break with this parent and these children (0: none).</summary>
        int CheckRelationships(IObject parentObject, IObject[] childObjects);

        string GetContentString(ref long nPosition, ref int nLength, bool bWord);

        string GetPositionText(long nPosition);

        void HandleRenamed();
    }
}
