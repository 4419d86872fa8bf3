// Stand-in for the host's API: hands out ids unique within an object.
namespace _3S.CoDeSys.Core.Objects
{
    public interface IUniqueIdGenerator
    {
        void Reset();
        long GetNext(bool remember);
        void Use(long id);
        bool IsUsed(long id);
        void RestoreFromString(string data);
        string StoreToString();
    }
}
