// Stand-in for the host's API: a value of a parameter or of one of its sub-elements.
using System;
using System.Collections;

namespace _3S.CoDeSys.DeviceObject
{
    [Flags]
    public enum AccessRight
    {
        None = 0,
        Read = 1,
        Write = 2,
        ReadWrite = 3
    }

    public interface IDataElement
    {
        string Identifier { get; }

        string VisibleName { get; }

        string Description { get; }

        string Unit { get; }

        string Value { get; set; }

        string DefaultValue { get; }

        /// <summary>Null when the description gives no lower bound.</summary>
        string MinValue { get; }

        /// <summary>Null when the description gives no upper bound.</summary>
        string MaxValue { get; }

        /// <summary>IEC type name, e.g. "BOOL", "INT", "std:UINT".</summary>
        string BaseType { get; }

        bool IsEnumeration { get; }

        IEnumerationValue EnumerationValue { get; }

        bool HasSubElements { get; }

        IDataElementCollection SubElements { get; }

        AccessRight GetAccessRight(bool online);

        /// <summary>The free-form items of the description ("se:Programmable", ...).</summary>
        ICustomItemList CustomItems { get; }

        /// <summary>The type as text, "TYPE(min..max)" when it has bounds.</summary>
        string GetTypeString();
    }

    public interface IDataElement2 : IDataElement
    {
        long LanguageModelPositionId { get; }
    }

    public interface IDataElement7 : IDataElement2
    {
        void SetName(IStringRef name);

        void SetDescription(IStringRef description);
    }

    public interface IDataElementCollection : IEnumerable
    {
        int Count { get; }

        IDataElement this[int index] { get; }

        IDataElement this[string identifier] { get; }
    }
}
