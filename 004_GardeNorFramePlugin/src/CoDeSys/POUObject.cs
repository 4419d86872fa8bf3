/*
 * Wraps a host metadata object for a program unit and exposes only its name and object GUID,
 * reading both from the wrapped object on every access.
 */
using _3S.CoDeSys.Core.Objects;
using System;

namespace GardeNor.Frame.Plugin.CoDeSys
{
	public class POUObject
	{
	    public const string HiddenPou = "HiddenPOU";
        private readonly IMetaObject metaObject;

	    public POUObject(IMetaObject metaObject)
		{
			this.metaObject = metaObject;
		}
	    public string Name
	    {
	        get{ return metaObject.Name; }
	    }
        public Guid ObjectGuid
        {
            get{ return metaObject.ObjectGuid; }
        }
	}
}
