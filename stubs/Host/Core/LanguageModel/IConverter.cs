// Stand-in for the host's API: converts IEC literals to values and back.
namespace _3S.CoDeSys.Core.LanguageModel
{
    public interface IConverterFromIEC
    {
        void GetInteger(string stLiteral, out object value, out TypeClass typeClass);
    }

    public interface IConverterToIEC
    {
        string GetInteger(object value, TypeClass typeClass);
    }
}
