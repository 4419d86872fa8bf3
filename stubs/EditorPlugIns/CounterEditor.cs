// Stand-in for the maker's counter/axis editor (a plug-in outside this project, not to be had): it
// edits a hardware object of the project (HardwareObject of the host stand-in), gives each of its
// variables a page (the MotionEditorPage of part 003, created by its type GUID) and is the frame of
// those pages; the parameters follow its rule plug-in, CounterRules.
using System;
using System.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.StandIn;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;

namespace EditorPlugIns
{
    public class CounterEditor : IEditor, IHardwareObjectEditorFrame, IMotionEditor, IHardwareObject
    {
        private static readonly Guid MotionEditorPageGuid = new Guid("{4D826164-220E-4851-816A-BF2BEC01E9ED}");

        private HardwareObject _object;

        /// <summary>One page per variable of the edited object, in its order.</summary>
        public IMotionEditorPage[] Pages { get; private set; } = new IMotionEditorPage[0];

        public int ProjectHandle { get; private set; }

        public Guid ObjectGuid { get; private set; }

        public Guid ModelGUID
        {
            get { return new Guid(CounterRules.Guid); }
        }

        public string PageNameBaseFormat
        {
            get { return "Counter {0}"; }
        }

        public IMetaObject MetaObject
        {
            get { return GetObjectToRead(); }
        }

        public event EventHandler<ModeChangedEventArgs> ModeChanged;

        /// <summary>Takes the hardware object to edit and builds the page of each of its variables.</summary>
        public void SetObject(int nProjectHandle, Guid objectGuid)
        {
            ProjectHandle = nProjectHandle;
            ObjectGuid = objectGuid;
            _object = (HardwareObject)GetObjectToRead().Object;
            Pages = Enumerable.Range(0, _object.Variables.Count).Select(index =>
            {
                var page = (IMotionEditorPage)ComponentManager.Singleton.CreateInstance(MotionEditorPageGuid);
                page.EditorFrame = this;
                page.VariableIdx = index;
                page.Reload();
                return page;
            }).ToArray();
        }

        public IMetaObject GetObjectToRead()
        {
            return SystemInstances.ObjectMgr.GetObjectToRead(ProjectHandle, ObjectGuid);
        }

        /// <summary>The pages keep their subscriptions, so they are built once, in SetObject.</summary>
        public void Reload()
        {
        }

        public void Save(bool commit)
        {
            SystemInstances.ObjectMgr.SetObject(GetObjectToRead(), commit, null);
        }

        public IHardwareObject GetHardwareObject(bool forWrite)
        {
            return this;
        }

        public IParameter GetVarNameParameterToRead(int variableIdx)
        {
            return _object.Variables[variableIdx].NameParameter;
        }

        /// <summary>The name parameter holds the name as a string literal; the variable is renamed with it.</summary>
        public void SetVarNameParameter(int variableIdx, string name)
        {
            HardwareVariable variable = _object.Variables[variableIdx];
            variable.NameParameter.Value = "'" + name + "'";
            variable.Name = name;
        }

        public void Save(int variableIdx, bool commit)
        {
            Save(commit);
        }

        public string GetVariable(int variableIdx)
        {
            return _object.Variables[variableIdx].Name;
        }

        public void SetVariable(int variableIdx, string name)
        {
            _object.Variables[variableIdx].Name = name;
        }

        public IParameter GetParameterToRead(int variableIdx)
        {
            return _object.Variables[variableIdx].Parameter;
        }
    }
}
