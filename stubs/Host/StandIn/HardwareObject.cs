// Stand-in for the host's API: an object of another plug-in (the maker's counter/axis editor,
// stubs/EditorPlugIns/) as the project holds it: a hardware object of variables, each with the
// name of its variable, the parameter holding that name and the parameter of its settings.
// In the project file (under the device it belongs to):
//   <HardwareObject name="Counters" guid="{...}">
//     <Variable name="count0">                                     the variable it declares
//       <Name id="1" name="Name" type="STRING" value="'count0'"/>   the name parameter (may be left out)
//       <Parameter id="2" name="Counter 0" type="STRUCT"> <Element .../> ... </Parameter>
//     </Variable>
//   </HardwareObject>
using System.Collections.Generic;

namespace _3S.CoDeSys.StandIn
{
    public class HardwareObject : ProjectObject
    {
        public List<HardwareVariable> Variables { get; } = new List<HardwareVariable>();
    }

    public class HardwareVariable
    {
        public string Name { get; set; }

        /// <summary>The parameter holding the variable's name as a string literal; null when there is none.</summary>
        public Parameter NameParameter { get; set; }

        public Parameter Parameter { get; set; }
    }
}
