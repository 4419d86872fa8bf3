/*
 * Declares a help-file node with title, path and WPF Image, able to take child help files and fill
 * a caller-supplied list, plus a delegate for reporting a selection.
 */
using System.Collections.Generic;

using System.Windows.Controls;

namespace GardeNor.Frame.Plugin.ViewModel.Help
{
	public delegate void HelpFileSelectedDelegate(IHelpFile selected);

	public interface IHelpFile
	{
		string Title { get; }

		string Description { get; }

		string Filename { get; }

		string FullPath { get; }

		Image HelpImage { get; set; }

		bool AddHelpFile(IHelpFile helpFile);

		void GetAllChildHelpFiles(List<IHelpFile> filesList);

		bool IsVirtualDirectory();
	}
}
