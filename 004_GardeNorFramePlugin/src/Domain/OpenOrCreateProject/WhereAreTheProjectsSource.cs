/*
 * Resolves the directory holding project references for a language by reading
 * ProjectInformationSource.xml in a given folder. The constructor makes the folder end with a
 * separator, so the file name and relative paths can be appended directly. A missing file, no
 * matching entry or any load or parse error returns an empty string instead of throwing; the file
 * and error cases are logged.
 */
namespace GardeNor.Frame.Plugin.Domain.OpenOrCreateProject
{
	#region USING STATEMENTS

	using System;
	using System.Linq;
	using System.Xml.Linq;
	using System.IO;
	using GardeNor.Frame.Plugin.Logging;

	#endregion

	public class WhereAreTheProjectsSource
	{
		#region MEMBERS

		public const string PROJECT_INFORMATION_DIRECTORY_FILE = "ProjectInformationSource.xml";

		private readonly string projectInformationDirectory;

		#endregion

		public WhereAreTheProjectsSource( string folder )
		{
			// On Windows 'C:\Data' becomes 'C:\Data\', while 'C:\Data\' is kept as is.
			projectInformationDirectory = folder + ( !folder.EndsWith( Path.DirectorySeparatorChar.ToString() ) ? Path.DirectorySeparatorChar.ToString() : string.Empty );
		}

		public string GetProjectReferencesDirectory( string languageKey )
		{
			string filePath = projectInformationDirectory + PROJECT_INFORMATION_DIRECTORY_FILE;

			if ( !File.Exists( filePath ) )
			{
				Log.Error( string.Format( "The file {0} does not exist. ProjectInformationSource could not be found for language {1}.", filePath, languageKey ) );
				return string.Empty;
			}

			try
			{
				XDocument doc = XDocument.Load( filePath );

				// select the project information source
				string stringDirectory = string.Empty;
				foreach ( XElement projectInformationSource in doc.Descendants( "ProjectInformationSource" ) )
				{
					XElement language = projectInformationSource.Element( "Language" );
					// The first entry whose Language matches and that has a Directory wins; a
					// matching entry without a Directory is skipped and the search goes on.
					if ( ( language != null ) && language.Value.Equals( languageKey ) )
					{
						XElement directory = projectInformationSource.Element( "Directory" );

						if ( directory != null )
						{
							stringDirectory = directory.Value;
							break;
						}
					}
				}

				// '..\' paths are appended as they are, and '.\' has its two characters cut, so
				// '.\Projects' under 'C:\Data\' gives 'C:\Data\Projects'. Rooted and UNC paths are
				// returned unchanged, and anything else is appended as relative.
				if ( string.IsNullOrEmpty( stringDirectory ) )
					return string.Empty;

				// check if the path is absolute or relative
				if ( stringDirectory.StartsWith( ".." + Path.DirectorySeparatorChar ) )
					return projectInformationDirectory + stringDirectory;
				else if ( stringDirectory.StartsWith( "." + Path.DirectorySeparatorChar ) )
					return projectInformationDirectory + stringDirectory.Substring( 2 ); // cut off the .\ from the path
				else if ( Path.IsPathRooted( stringDirectory ) )
					return stringDirectory;
				else if ( stringDirectory.StartsWith( @"\\" ) )
					return stringDirectory;
				else
					return projectInformationDirectory + stringDirectory;
			}
			catch ( Exception ex )
			{
				Log.Error( string.Format( "ProjectInformationSource for language {1} could not be found in file {0}.", filePath, languageKey ), ex );
				return string.Empty;
			}
		}
	}
}
