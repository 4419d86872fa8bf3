/*
 * Reads a program path from an XML settings file and hands it to the external application service,
 * which starts that program. The file is loaded whole. The first element named
 * DownloadToMachineApplication anywhere in it, root included, is taken, and its text is passed on.
 * If no such element exists, ArgumentException is thrown before anything is started.
 */
#region Using directives

using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

#endregion

namespace GardeNor.Frame.Plugin.Domain.MachineWorkflows
{
	/// <summary>
	/// Implements the download to machine use case by starting the
	/// external application named in the configuration file.
	/// </summary>
	class DownloadToMachine
	{
		internal const string ApplicationPathElementName = "DownloadToMachineApplication";
        
        private readonly IExternalApplicationService externalApplicationService;
        
		public DownloadToMachine(IExternalApplicationService externalApplicationService)
		{
			this.externalApplicationService = externalApplicationService;
		}
		
		public void StartDownloadApplication(string configFile)
		{
		    
	    	XElement applicationPathXml;
	    	// DTD processing is ignored and no resolver is set, so document type declarations and
	    	// external references in the settings file are not followed while it loads.
	    	using (XmlReader reader = XmlReader.Create(configFile, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
	    	{
	    		applicationPathXml = XElement.Load(reader);
	    	}
        	
        	XElement applicationPathElement = applicationPathXml.DescendantsAndSelf(XName.Get(ApplicationPathElementName)).ToList().FirstOrDefault();
        	
        	if(applicationPathElement == null){
        		
        		throw new ArgumentException("Xml file must have an element with name: "+ ApplicationPathElementName);
        	}
                
            // Value joins all text inside the element, child elements included. For example,
            // <DownloadToMachineApplication>C:\Tools\dl.exe</DownloadToMachineApplication> yields
            // C:\Tools\dl.exe.
            externalApplicationService.OpenExternalApplication(applicationPathElement.Value);
		}
	}
}
