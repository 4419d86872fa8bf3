/*
 * Gets and sets a System.Drawing.Printing PageSettings object.
 */
using System.Drawing.Printing;

namespace GardeNor.Frame.Plugin.CoDeSys.Report
{
	public interface IPageSettingsService
	{
		PageSettings GetPageSettings();
		void SetPageSettings(PageSettings pageSettings);
	}
}
