// Stand-in for the host's API: the content of a project object (device, application, task, ...).
namespace _3S.CoDeSys.Core.Objects
{
    public interface IObject
    {
        IMetaObject MetaObject { get; set; }
    }
}
