// Stand-in for the host's API: folders, external files and the project information (read from
// and written to the project file as <Folder>, <ExternalFile path= id= embedded= [data=base64]>
// and <ProjectInformation><Value key="...">text</Value></ProjectInformation>).
using System;
using System.Collections.Generic;
using System.IO;
using _3S.CoDeSys.Core.External;
using _3S.CoDeSys.ExternalFileObject;
using _3S.CoDeSys.ProjectInfoObject;

namespace _3S.CoDeSys.StandIn
{
    public class Folder : ProjectObject, IFolderObject
    {
    }

    public class ExternalFile : ProjectObject, IExternalFileObject3, IFileReference
    {
        public IFileReference FileReference
        {
            get { return this; }
        }

        /// <summary>The file as given (the stand-in keeps the path as the host's relative path).</summary>
        public string RelativePath { get; set; }

        public string FileId { get; set; } = Guid.NewGuid().ToString();

        public AutoUpdateMode AutoUpdateMode { get; set; }

        public bool Embedded { get; set; }

        /// <summary>The copy taken by Freeze, else null.</summary>
        public byte[] Data { get; set; }

        public void Initialize(string stFileName, ReferenceMode mode, AutoUpdateMode autoUpdateMode)
        {
            RelativePath = stFileName;
            Embedded = mode == ReferenceMode.Embedded;
            AutoUpdateMode = autoUpdateMode;
        }

        public byte[] GetPhysicalData()
        {
            return Data ?? File.ReadAllBytes(RelativePath);
        }

        public void Freeze()
        {
            Data = File.ReadAllBytes(RelativePath);
        }
    }

    public class ProjectInfo : ProjectObject, IProjectInfoObject
    {
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

        public bool ContainsValue(string stKey)
        {
            return Values.ContainsKey(stKey);
        }

        public object GetValue(string stKey)
        {
            object value;
            return Values.TryGetValue(stKey, out value) ? value : null;
        }

        public void PutValue(string stKey, object value)
        {
            Values[stKey] = value;
        }
    }

    /// <summary>The project's workspace object: the project options as the option storage saved them.</summary>
    public class Workspace : ProjectObject, _3S.CoDeSys.WorkspaceObject.IWorkspaceObject
    {
        public byte[] OptionData { get; set; }
    }
}
