/*
 * Read-only text facts about an object for printouts: name, full name, type, what it opens with,
 * version, author, vendor and two descriptions.
 */
using System;

namespace GardeNor.Frame.Plugin.CoDeSys.Report
{
	public interface IPrintObjectInformationService
	{
		String ObjectName { get; }
		String ObjectFullName { get; }
		String ObjectType { get; }
		String ObjectOpensWith { get; }
		string ObjectVersion { get; }
		string ObjectAuthor { get; }
		string ObjectVendor { get; }
		String ObjectDescription { get; }
		String ObjectPrintoutDescription { get; }
	}
}
