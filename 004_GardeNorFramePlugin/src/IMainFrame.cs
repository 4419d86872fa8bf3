/*
 * Main frame layout: shows controls in the center, left, right and top areas or in a grid cell
 * with spans, hides them, toggles side and bottom panels, and lists the current controls.
 * IMainWindow only brings the window to the front.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace GardeNor.Frame.Plugin
{
	public interface IMainFrame
	{
		void ShowCenter(Control control);

		void ShowRight(Control control);

		void ShowLeft(Control control);

		void ShowTopCenter(Control control);

		void HideAll();

		void ShowInGrid(UIElement control, int column, int row, int columnSpan, int rowSpan);

		void HideAllInGrid();

		void Remove(Control control);

		bool IsRightHandPanelVisible { get; set; }

		bool IsBottomPanelExpanded { get; set; }

		bool IsBottomPanelExpandable { get; set; }

		List<Control> CurrentControls { get; }
	}

	public interface IMainWindow
	{
		void BringToFrontAgain();
	}
}
