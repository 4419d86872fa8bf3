// Stand-in for the host's API: custom items of a device or connector.
using System.Collections.Generic;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.StandIn
{
    public class CustomItem : ICustomItem
    {
        public CustomItem(string name, string data)
        {
            Name = name;
            Data = data;
        }

        public string Name { get; private set; }

        public string Data { get; private set; }
    }

    public class CustomItemList : List<ICustomItem>, ICustomItemList
    {
    }
}
