// Stand-in for the host's API: a data element whose value is one of a list of named values.
namespace _3S.CoDeSys.DeviceObject
{
    public interface IEnumerationValue
    {
        string Identifier { get; }

        string VisibleName { get; }
    }

    public interface IEnumerationDataElement : IDataElement
    {
        IEnumerationValue[] EnumerationValues { get; }

        /// <summary>The value text stored when this enumeration value is chosen.</summary>
        string GetValueForEnumeration(IEnumerationValue enumerationValue);

        /// <summary>The index of the current value in EnumerationValues; -1 when it is none of them.</summary>
        int GetValueEnumerationIndex();
    }
}
