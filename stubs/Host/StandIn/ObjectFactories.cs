// Stand-in for the host's API: the factories the plug-ins create project objects with (devices
// from the catalogue, folders, external files, project information).
using System;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.StandIn
{
    public abstract class ObjectFactory : IObjectFactory
    {
        public IObject Create()
        {
            return Create(new string[0]);
        }

        public abstract IObject Create(string[] stBatchArguments);

        public void ObjectCreated(int nProjectHandle, Guid objectGuid)
        {
        }
    }

    /// <summary>Creates a device of the catalogue (arguments: type, id, version [, module id]).</summary>
    [TypeGuid("{84d12aa5-3225-473b-9df6-18af40889bdf}")]
    public class DeviceFactory : ObjectFactory
    {
        public override IObject Create(string[] stBatchArguments)
        {
            if (stBatchArguments.Length < 3)
                throw new ArgumentException("A device is created from its type, id and version.");
            var identification = new DeviceIdentification(int.Parse(stBatchArguments[0]), stBatchArguments[1], stBatchArguments[2]);
            Device device = Services.DeviceRepository.CreateDevice(identification);
            if (device == null)
                throw new ArgumentException("The catalogue has no device " + string.Join(" ", stBatchArguments));
            return device;
        }
    }

    [TypeGuid("{ba66a801-c738-4176-b072-dfe26ace36d3}")]
    public class FolderFactory : ObjectFactory
    {
        public override IObject Create(string[] stBatchArguments)
        {
            return new Folder();
        }
    }

    [TypeGuid("{0a6daff5-1070-41c6-bd4e-bc13961a190b}")]
    public class ExternalFileFactory : ObjectFactory
    {
        public override IObject Create(string[] stBatchArguments)
        {
            return new ExternalFile();
        }
    }

    [TypeGuid("{045b9b01-ff24-46da-bccd-2555a26ff8ad}")]
    public class ProjectInfoFactory : ObjectFactory
    {
        public override IObject Create(string[] stBatchArguments)
        {
            return new ProjectInfo();
        }
    }
}
