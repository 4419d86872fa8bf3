/*
 * Describes one project file for a start-page list entry: its picture, its highlight state and
 * facts about the file. The picture is built lazily on first read under a busy indicator shared by
 * all instances. It tries two archive entries and then a built-in default. Date, size and folder
 * are read fresh from disk on every access, with fallbacks for a missing file.
 */
using System;
using System.ComponentModel;
using System.IO;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
	[Serializable]
	public class Machine : INotifyPropertyChanged
	{
		public string Text { get; private set; }
		 
		public System.Windows.Controls.Image ProjectImage
		{
			get
			{
				if (this.projectImage == null)
				{
					// Runs InitializeImage through the shared busy object, then returns whatever
					// the field holds.
					Busy.BeBusyWhile(this.InitializeImage); 
				}

				return this.projectImage;
			}

			set
			{
				this.projectImage = value;
			}
		}

		public CanBeBusy Busy
		{
			get
			{
				return busy;
			}
		}

		private void InitializeImage()
		{
			// An encrypted project leaves the field null, so the getter returns null and retries
			// on each later read.
			if (this.encryption.IsEncrypted(ProjectPath))
			{
				return;
			}
			// The project-information picture wins; the machine layout picture is tried only when
			// the first extraction yields null.
			this.projectImage = extractAuxiliaryFileFromZip.ExtractImage(ProjectPath, "ProjectInformationProjectPicture");
			if (this.projectImage == null)
			{
				this.projectImage = extractAuxiliaryFileFromZip.ExtractImage(ProjectPath, "MachineLayoutPicture");
			}

			if (this.projectImage == null)
			{
				var defaultImageBitmap = new System.Windows.Media.Imaging.BitmapImage();
				defaultImageBitmap.BeginInit();
				// Pack URI naming an image resource compiled into the named assembly.
				defaultImageBitmap.UriSource = new Uri("pack://application:,,,/GardeNor.Frame.Plugin;component/Resources/Images/DefaultProjectPicture.PNG");
				defaultImageBitmap.EndInit();
				this.projectImage = new System.Windows.Controls.Image()
					{
						Source = defaultImageBitmap
					};
			}
		}
		 
		public FileInfo ProjectPath
		{
			get
			{
				return projectPath;
			}

			set
			{
				projectPath = value;
			}
		}

		public bool IsHighlighted
		{
			get
			{
				return isHighlighted;
			}

			set
			{
				isHighlighted = value;
				// Only IsHighlighted raises PropertyChanged, so changes to the other values are
				// never announced by this class.
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.IsHighlighted)));
			}
		}

		public FileInfo ProjectDetailInformationPath
		{
			get
			{
				return projectDetailInformationPath;
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public DateTime LastChanged
		{
			get
			{
				// Empty path text or a missing file gives DateTime.MinValue instead of an error.
				if (string.IsNullOrEmpty(ProjectPath.ToString())) return DateTime.MinValue;
				var fileInfo = new FileInfo(ProjectPath.ToString());
				if (!fileInfo.Exists) return DateTime.MinValue;
				return fileInfo.LastWriteTime;
			}
		}

		public long Size
		{
			get
			{
				if (string.IsNullOrEmpty(ProjectPath.ToString())) return 0;
				var fileInfo = new FileInfo(ProjectPath.ToString());
				if (!fileInfo.Exists) return 0;
				// Integer division truncates: 3,000 bytes gives 2, and files under 1,024 bytes
				// give 0, like a missing file.
				return (fileInfo.Length / 1024);
			}
		}

		public string Directory
		{
			get
			{
				// Null stands for an empty path or a missing file.
				if (string.IsNullOrEmpty(projectPath.ToString())) return null;
				var fileInfo = new FileInfo(projectPath.ToString());
				if (!fileInfo.Exists) return null;
				return fileInfo.DirectoryName;
			}
		}

		/// <summary>
		/// Does no disk work; every file-derived value is computed later, on read.
		/// </summary>
		public Machine(string text, FileInfo projectPath, FileInfo projectDetailInformation, IExtractAuxiliaryFileFromZip extractAuxiliaryFileFromZip)
		{
			this.projectPath = projectPath;
			projectDetailInformationPath = projectDetailInformation;
			this.extractAuxiliaryFileFromZip = extractAuxiliaryFileFromZip;
			this.Text = text;
		}
		/// <summary>
		/// Static, so one busy state covers image loading for every Machine.
		/// </summary>
		private static readonly CanBeBusy busy = new CanBeBusy();
		private readonly ProjectEncryption encryption = new ProjectEncryption();
		private FileInfo projectPath;
		private readonly FileInfo projectDetailInformationPath;
		private readonly IExtractAuxiliaryFileFromZip extractAuxiliaryFileFromZip;
		private System.Windows.Controls.Image projectImage;
		private bool isHighlighted;
	}
}
