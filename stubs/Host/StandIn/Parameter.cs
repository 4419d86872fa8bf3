// Stand-in for the host's API: a parameter with its numeric id, section and channel type.
using System.Globalization;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.StandIn
{
    public class Parameter : DataElement, IParameter9
    {
        public Parameter(long id, string visibleName, string baseType)
            : base(id.ToString(CultureInfo.InvariantCulture), visibleName, baseType)
        {
            Id = id;
        }

        public long Id { get; private set; }

        public IParameterSection Section { get; set; }

        public ChannelType ChannelType { get; set; }

        public DiagType DiagType { get; set; }

        public IDataElement this[string identifier]
        {
            get { return SubElements[identifier]; }
        }

        public IoMapping IoMapping { get; set; }

        IIoMapping IParameter.IoMapping
        {
            get { return IoMapping; }
        }
    }

    /// <summary>Stand-in's own: the I/O mapping of a channel parameter, with one mapped variable at most.</summary>
    public class IoMapping : IIoMapping, IVariableMapping
    {
        public IoMapping(string iecAddress, string variable)
        {
            IecAddress = iecAddress;
            Variable = variable;
        }

        public string IecAddress { get; private set; }

        public string Variable { get; private set; }

        public IVariableMapping[] VariableMappings
        {
            get { return string.IsNullOrEmpty(Variable) ? new IVariableMapping[0] : new IVariableMapping[] { this }; }
        }
    }

    public class ParameterSection : IParameterSection
    {
        public ParameterSection(string name, IParameterSection parent)
        {
            Name = name;
            Section = parent;
        }

        public string Name { get; private set; }

        public IParameterSection Section { get; private set; }
    }
}
