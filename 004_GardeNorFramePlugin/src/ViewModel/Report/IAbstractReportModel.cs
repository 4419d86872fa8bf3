/*
 * Declares a callback delegate that receives the selected AbstractReportModel instance.
 */
namespace GardeNor.Frame.Plugin.ViewModel.Report
{
	public delegate void SelectedObject(AbstractReportModel selected);
}
