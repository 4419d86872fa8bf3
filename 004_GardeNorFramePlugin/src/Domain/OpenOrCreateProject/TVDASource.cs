/*
 * Resolves a per-language directory from a TVDASource.xml file in a given folder. The constructor
 * makes the folder end with a separator. GetTVDADirectory reads the first TVDASource entry whose
 * Language matches and that has a Directory, and turns that Directory into a usable path. A
 * missing file, no match or a parse error is logged, except for no match, and gives an empty
 * string.
 */
using System;
using System.IO;
using System.Xml.Linq;
using GardeNor.Frame.Plugin.Logging;
using System.Linq;

namespace GardeNor.Frame.Plugin.Domain.OpenOrCreateProject
{
	public class TVDASource
	{
		
		public const String TVDA_INFORMATION_DIRECTORY_FILE = "TVDASource.xml";
		
		private readonly String tvdaInformationDirectory;
		
		public TVDASource(string folder)
		{
			// The separator is added only when missing, so on Windows "C:\data" and "C:\data\"
			// both become "C:\data\", and file names can be appended directly.
			this.tvdaInformationDirectory = folder + (( folder.EndsWith(Path.DirectorySeparatorChar.ToString()) )? "" : Path.DirectorySeparatorChar.ToString());
		}
		
		public string GetTVDADirectory(string languageKey)
		{
			string informationFilePath = this.tvdaInformationDirectory + TVDA_INFORMATION_DIRECTORY_FILE;
			
			if ( !System.IO.File.Exists(informationFilePath) )
			{
				Log.Error(String.Format("The file {0} does not exist. TVDASource could not be found for language {1}.", informationFilePath, languageKey));
				return String.Empty;
			}
			else
			{
				try
				{
					XDocument doc = XDocument.Load(informationFilePath);
					String tvdaDirectory = String.Empty;
					
	                foreach (XElement element in doc.Descendants("TVDASource"))
	                {					
						XElement lang = element.Element("Language");
						// The comparison is ordinal and case-sensitive, and a matching entry
						// without a Directory is skipped while the search goes on.
						if ( lang != null  && lang.Value.Equals(languageKey))
						{
							XElement directory = element.Element("Directory");
							
							if ( directory != null)
							{
								tvdaDirectory = directory.Value;
								break;
							}
						}
	                }
	                
	                if ( String.IsNullOrEmpty(tvdaDirectory) )
	                	return String.Empty;
	                
					// Take the full path
	                if ( tvdaDirectory.StartsWith(".."+Path.DirectorySeparatorChar) )
						return this.tvdaInformationDirectory + tvdaDirectory;
					// With folder "C:\data\", "..\x" gives "C:\data\..\x", ".\x" loses its first
					// two characters and gives "C:\data\x", and a bare "x" also gives "C:\data\x".
					if ( tvdaDirectory.StartsWith("."+Path.DirectorySeparatorChar) )
						return this.tvdaInformationDirectory + tvdaDirectory.Substring(2);
					if (Path.IsPathRooted(tvdaDirectory)) // a drive or root: absolute on Windows and Linux
						return tvdaDirectory;
					// we have an UNC path
					if (tvdaDirectory.StartsWith(@"\\"))
						return tvdaDirectory;
					else
						return this.tvdaInformationDirectory + tvdaDirectory;
				}
				catch(Exception ex)
				{
					Log.Error(String.Format("TVDASource for language {1} could not be found in file {0}.", informationFilePath, languageKey), ex);
					return String.Empty;
				}
			}
		}
	}
}
