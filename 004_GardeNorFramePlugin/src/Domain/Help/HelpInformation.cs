/*
 * Loads HelpInformation.xml from a help directory into the list of help entries that GetMapping
 * returns. The file nests HelpTopic elements with Title and Description attributes, HelpFiles
 * elements with a Directory attribute, and HelpFile elements whose text is a file name. Each
 * referenced path is resolved against the help directory and checked on disk, and missing items
 * are logged and dropped. The files of one topic are collected in a shared list and added either
 * as a single entry or grouped under one parent entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Xml;
using GardeNor.Frame.Plugin.Logging;
using GardeNor.Frame.Plugin.ViewModel.Help;

namespace GardeNor.Frame.Plugin.Domain.Help
{
	public class HelpInformation
	{
		public static string HELP_INFORMATION_FILE = "HelpInformation.xml";

		private string directoryPrefix;
		private IList<IHelpFile> helpInformation;

		public HelpInformation()
		{
			helpInformation = new List<IHelpFile>();
		}

		public IList<IHelpFile> GetMapping()
		{
			return helpInformation;
		}

		/// <summary>
		/// Set the directory from which the help files are read.
		/// </summary>
		/// <param name="directory">The directory.</param>
		public void SetDirectory(string directory)
		{
			// Appends a separator when it is missing, e.g. "Help" becomes "Help\" on Windows, so
			// names can be joined by plain concatenation.
			directoryPrefix = directory;
			if (!directory.EndsWith(Path.DirectorySeparatorChar.ToString()))
				directoryPrefix += Path.DirectorySeparatorChar;
		}


		public void ReadMapping(string directory)
		{
			SetDirectory(directory);

			// The list is emptied first, so a missing file leaves no entries and a second call
			// replaces the earlier result.
			helpInformation.Clear();
			String filePath = directoryPrefix + HELP_INFORMATION_FILE;
			var xmlFile = new FileInfo(filePath);
			if (xmlFile.Exists)
			{
				FileStream res = null;
				try
				{
					res = xmlFile.OpenRead();
					// Parse errors are logged, not thrown. Topics finished before the error stay
					// in the list, because each topic is added as soon as it is read.
					try
					{
						ParseXmlFile(res);
					}
					catch (Exception ex)
					{
						Log.Error(ex);
						Log.Error(String.Format("Failed to parse {0}", HELP_INFORMATION_FILE), ex);
					}
				}
				finally
				{
					if (res != null)
						res.Close();
				}
			}
		}

		private void ParseXmlFile(Stream stream)
		{
			var reader = new XmlTextReader(stream);
			// Keeps the reader from fetching external resources referenced by the document.
			reader.XmlResolver = null;

			reader.MoveToContent();
			// The empty flag must be read before ReadStartElement moves past the element; an empty
			// root yields no entries.
			bool isEmptyRoot = reader.IsEmptyElement;
			reader.ReadStartElement("HelpInformation"); // root element

			if (!isEmptyRoot)
			{
				var helpFiles = new List<IHelpFile>();
				while (reader.IsStartElement("HelpTopic"))
				{
					// read title and description attributes as well
					String title = null;
					String description = null;
					// Description is looked up only when there are at least two attributes, so a
					// topic whose only attribute is Description gets a null description.
					if (reader.AttributeCount > 0)
					{
						try
						{
							title = reader.GetAttribute("Title");
						}
						catch
						{
						}
						if (reader.AttributeCount > 1)
						{
							try
							{
								description = reader.GetAttribute("Description");
							}
							catch
							{
							}
						}
					}

					bool isTopicEmpty = reader.IsEmptyElement; // if <HelpTopic /> then skip this entry
					reader.ReadStartElement("HelpTopic");

					if (!isTopicEmpty)
					{
						// Without a title, the topic's HelpFiles are not read and only an error is
						// logged.
						if (!string.IsNullOrEmpty(title))
						{
							while (reader.IsStartElement("HelpFiles"))
							{
								String fileName = null;
								String relativePath = null;
								if (reader.HasAttributes)
								{
									try
									{
										relativePath = reader.GetAttribute("Directory");
									}
									catch
									{
									}
								}

								var isHelpFilesEmpty = reader.IsEmptyElement;
								reader.ReadStartElement("HelpFiles");

								if (!string.IsNullOrEmpty(relativePath))
								{
									bool isAtLeastOneHelpFile = false;
									IHelpFile helpFile;
									if (!isHelpFilesEmpty)
									{
										while (reader.IsStartElement("HelpFile"))
										{
											reader.ReadStartElement("HelpFile");
											if (reader.HasValue)
											{
												fileName = reader.ReadContentAsString();
												helpFile = CreateHelpFile(title, description, relativePath, fileName);
												if (helpFile != null)
												{
													helpFiles.Add(helpFile);
												}

												isAtLeastOneHelpFile = true;
											}

											// Skips end tags, whitespace and other nodes until the
											// next HelpFile, HelpFiles or HelpTopic start or the
											// end of the file, so each loop resumes at a known
											// element.
											while (!reader.IsStartElement("HelpFile") &&
											       !reader.IsStartElement("HelpFiles") &&
											       !reader.IsStartElement("HelpTopic") && !reader.EOF)
											{
												reader.Read();
											}
										}
									}

									// When a HelpFiles element gives no readable file names, one
									// entry pointing at the directory itself is created.
									if (!isAtLeastOneHelpFile)
									{
										helpFile = CreateHelpFile(title, description, relativePath, null);
										if (helpFile != null)
										{
											helpFiles.Add(helpFile);
										}
									}
								}
								else
								{
									Log.Error(String.Format("Failed to parse (Directory missing) {0}", HELP_INFORMATION_FILE));
								}

								while (!reader.IsStartElement("HelpFiles") &&
								       !reader.IsStartElement("HelpTopic") && !reader.EOF)
								{
									reader.Read();
								}
							}

							AddHelpFilesToHelpInformation(helpFiles);
						}
						else
						{
							Log.Error(String.Format("Failed to parse (Title missing) {0}", HELP_INFORMATION_FILE));
						}
					}


					while (!reader.IsStartElement("HelpTopic") && !reader.EOF)
					{
						reader.Read();
					}
				}
			}
		}

		/// <summary>
		/// Returns an entry for the directory, or with fileName for a file inside it, or null when
		/// that path does not exist. Example: with prefix Help\ and Directory Manuals, file a.pdf
		/// resolves to the full path of Help\Manuals\a.pdf. The entry's content type is the last
		/// path segment.
		/// </summary>
		private IHelpFile CreateHelpFile(String title, String description, String relativeDirectory, String fileName)
		{
			IHelpFile helpFile = null;
			String helpFileDirectory;
			// A rooted path (drive letter or root) is taken as absolute; anything else is
			// resolved against the help directory.
			if (!Path.IsPathRooted(relativeDirectory))
			{
				helpFileDirectory = directoryPrefix + relativeDirectory;
			}
			else
			{
				helpFileDirectory = relativeDirectory;
			}

			string path = Path.GetFullPath(helpFileDirectory);
			if (path != null && Directory.Exists(path))
			{
				if (fileName != null)
				{
					helpFileDirectory = helpFileDirectory + Path.DirectorySeparatorChar + fileName;
					path = Path.GetFullPath(helpFileDirectory);
				}

				if (path != null && (fileName == null || File.Exists(path)))
				{
					String typeOfContent = Path.GetFileName(path);
					helpFile = new HelpFile(title, description, typeOfContent, path, null);
				}
				else
				{
					if (path != null)
					{
						Log.Error(
							String.Format(
								"HelpInformation referenced file {0} that was not found. Please check {1} in folder {2}.", path,
								HELP_INFORMATION_FILE, directoryPrefix));
					}
				}
			}
			else
			{
				if (path != null)
				{
					Log.Error(
						String.Format(
							"HelpInformation referenced directory {0} that was not found. Please check {1} in folder {2}.", path,
							HELP_INFORMATION_FILE, directoryPrefix));
				}
			}

			return helpFile;
		}

		/// <summary>
		/// A single file is added as it is. Several files become children of a new entry that takes
		/// the first file's title and description. Clearing the list at the end lets the next topic
		/// reuse it.
		/// </summary>
		private void AddHelpFilesToHelpInformation(List<IHelpFile> helpFiles)
		{
			if (helpFiles != null && helpFiles.Count > 0)
			{
				if (helpFiles.Count == 1)
				{
					helpInformation.Add(helpFiles[0]);
				}
				else
				{
					IHelpFile helpFile = new HelpFile(helpFiles[0].Title, helpFiles[0].Description, null);
					foreach (var file in helpFiles)
					{
						helpFile.AddHelpFile(file);
					}

					helpInformation.Add(helpFile);
				}
			}

			helpFiles.Clear();
		}
	}
}
