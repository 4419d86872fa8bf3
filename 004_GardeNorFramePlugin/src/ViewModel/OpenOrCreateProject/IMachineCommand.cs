using System.IO;
using System.Windows.Input;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
	/// <summary>
	/// Delegates used by the project selection views to refresh machines, get the base folder and
	/// filter by file type.
	/// </summary>
	public delegate void UpdateMachinesDelegate();

	public delegate DirectoryInfo GetPathDelegate();

	public delegate void FileTypeFilterDelegate(string fileType);
	/// <summary>
	/// Provide an interface for the Command pattern implementation.
	/// </summary>
	public interface IMachineCommand : ICommand
	{
		#region attributes and properties

		/// <summary>
		/// Get path to project on which the action needs to be performed.
		/// </summary>
		FileInfo ProjectPath { get; }

		#endregion

		#region methods

		/// <summary>
		/// Returns a copy of this command that acts on another project path.
		/// </summary>
		IMachineCommand Clone(FileInfo path);

		#endregion
	}
}
