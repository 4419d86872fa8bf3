// Stand-in for the host's API: one named value of an enumeration.
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.StandIn
{
    public class EnumerationValue : IEnumerationValue
    {
        public EnumerationValue(string identifier, string visibleName, string value)
        {
            Identifier = identifier;
            VisibleName = visibleName;
            Value = value;
        }

        public string Identifier { get; private set; }

        public string VisibleName { get; private set; }

        /// <summary>The value text stored when this value is chosen.</summary>
        public string Value { get; private set; }
    }
}
