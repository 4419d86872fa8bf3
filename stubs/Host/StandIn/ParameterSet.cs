// Stand-in for the host's API: an ordered set of parameters whose values plug-ins read and write.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.StandIn
{
    public class ParameterSet : IParameterSet4, IEnumerable<IParameter>
    {
        private readonly List<Parameter> _parameters = new List<Parameter>();

        internal ParameterSet(StringTable stringTable)
        {
            StringTable = stringTable;
        }

        public StringTable StringTable { get; private set; }

        IStringTable IParameterSet4.StringTable
        {
            get { return StringTable; }
        }

        public IParameter GetParameter(long id)
        {
            return _parameters.FirstOrDefault(p => p.Id == id);
        }

        public IDataElement this[string identifier]
        {
            get { return _parameters.FirstOrDefault(p => p.Identifier == identifier); }
        }

        public void RemoveParameter(long id)
        {
            _parameters.RemoveAll(p => p.Id == id);
        }

        public IParameter AddParameter(IParameter parameter, string type)
        {
            var copy = (Parameter)((Parameter)parameter).Clone();
            copy.BaseType = type;
            Add(copy);
            return copy;
        }

        /// <summary>Stand-in's own: adds a parameter; the set is kept ordered by id, so an entry put back lands where it stood.</summary>
        public void Add(Parameter parameter)
        {
            RemoveParameter(parameter.Id);
            int index = _parameters.FindIndex(p => p.Id > parameter.Id);
            _parameters.Insert(index < 0 ? _parameters.Count : index, parameter);
        }

        public IEnumerator<IParameter> GetEnumerator()
        {
            return _parameters.Cast<IParameter>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
