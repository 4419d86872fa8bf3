/*
 * Static helpers for implementation-language factories found through the component manager's
 * plug-in cache. One method lists the registered factory type GUIDs. The other two create a
 * factory from a GUID, either to read its name or to create an implementation object. The lookup
 * helpers catch exceptions, log them and return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeNor.Frame.Plugin.Logging;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.ImplementationObject;

namespace GardeNor.Frame.Plugin.CoDeSys
{
	public class POUServices
	{
		/// <summary>
		/// Returns a list of all available implementation languages.
		/// </summary>
		public static List<Guid> GetAvailableImplementationLanguages()
		{

			ComponentManager cm = ComponentManager.Singleton;
			// The factory interface's full name is the key into the plug-in cache, and each
			// returned element is read as a type GUID.
			Array impl = cm.PlugInCache.GetTypesFast(typeof(IImplementationObjectFactory).FullName, null);

			List<Guid> result = new List<Guid>();
			foreach( Guid guid in impl )
			{
				// Empty GUIDs are skipped and duplicates are kept.
				if( guid != Guid.Empty )
				{
					result.Add(guid);
				}
			}
			return result;
		}

		/// <summary>
		/// Get the name from the implementation language.
		/// </summary>
		public static string GetImplementationLanguageName(System.Guid typeGuid)
		{
			if( typeGuid != Guid.Empty )
			{
				try
				{
					// A new factory is created on each call, and a failed creation or failed cast
					// goes to the catch block.
					IImplementationObjectFactory factory = (IImplementationObjectFactory)ComponentManager.Singleton.CreateInstance(typeGuid);
					if (factory != null && factory.Name != null)
					{
						return factory.Name;
					}						
				}
				catch( Exception e )
				{
					// Only the message is logged here, while GetImplementationLanguageObject logs
					// the whole exception.
					Log.Error(e.Message);
				}
			}

			// Null is returned for an empty GUID, a null factory or name, or any exception.
			return null;
		}

		/// <summary>
		/// Get the implementation Language object from guid
		/// </summary>
		public static IImplementationObject GetImplementationLanguageObject(System.Guid typeGuid)
		{
			IImplementationObject implementationObject = null;
			
			if( typeGuid != Guid.Empty )
			{
				try
				{
					IImplementationObjectFactory factory = (IImplementationObjectFactory)ComponentManager.Singleton.CreateInstance(typeGuid);
					if (factory != null)
					{
						// The result stays null for an empty GUID, a null factory or an exception.
						implementationObject = factory.Create();
					}						
				}
				catch( Exception e)
				{
					Log.Error(e);
				}
			}

			return implementationObject;
		}
	}
}
