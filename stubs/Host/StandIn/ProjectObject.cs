// Stand-in for the host's API: what the stand-in's project objects (devices, PLC logic,
// applications, task configurations, tasks) share: any IEC identifier is a valid name, they accept
// any parent and child and have no relationship constraints or text content.
using System;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.StandIn
{
    public abstract class ProjectObject : IObject
    {
        public IMetaObject MetaObject { get; set; }

        public bool CanRename
        {
            get { return true; }
        }

        public IEmbeddedObject[] EmbeddedObjects
        {
            get { return new IEmbeddedObject[0]; }
        }

        public bool AcceptsChildObject(Type childObjectType)
        {
            return true;
        }

        public bool AcceptsParentObject(IObject parentObject)
        {
            return true;
        }

        /// <summary>A name is taken when it is an IEC identifier.</summary>
        public bool CheckName(string stName)
        {
            IToken token = null;
            return stName != null && new Scanner(stName).Match(TokenType.Identifier, true, ref token) == stName.Length;
        }

        public int CheckRelationships(IObject parentObject, IObject[] childObjects)
        {
            return 0;
        }

        public string GetContentString(ref long nPosition, ref int nLength, bool bWord)
        {
            return null;
        }

        public string GetPositionText(long nPosition)
        {
            return null;
        }

        public void HandleRenamed()
        {
        }
    }
}
