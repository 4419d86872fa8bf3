/*
 * PrintDocument whose printing stops once CancelPrinting is set, checked each time page settings
 * are queried.
 */
using System.Drawing.Printing;

namespace GardeNor.Frame.Plugin.Domain.Report
{
  public class ReportPrintDocument : PrintDocument
  {
    private bool cancelPrinting = false;

    public bool CancelPrinting
    {
      get
      {
        return this.cancelPrinting;
      }

      set
      {
        this.cancelPrinting = value;
      }
    }

    protected override void OnQueryPageSettings(QueryPageSettingsEventArgs e)
    {
      // QueryPageSettings is raised before each page, so setting Cancel here ends the job at the
      // next page.
      e.Cancel = this.cancelPrinting;
      base.OnQueryPageSettings(e);
    }
  }
}
