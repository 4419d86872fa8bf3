/*
 * Internal contract for switching between list and thumbnail views, driven by a list of view
 * names.
 */
using System.Collections.Generic;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
	interface IViewSelection
	{
		IList<string> ViewContent { get; }

		string SelectedView { get; set; }

		bool ListViewVisibility { get; set; }

		bool ThumbnailsViewVisibility { get; set; }

		void UpdateViews(string selectedView);
	}
}
