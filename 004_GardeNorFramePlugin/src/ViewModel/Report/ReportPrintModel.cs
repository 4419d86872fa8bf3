/*
 * Backs a report printing view. Three commands print, preview and set up pages for the project
 * report, and two linked flags switch the view between printing and customization. Page settings
 * come from a service when the model is built and are written back only when the page setup dialog
 * is confirmed. Each print or preview builds a fresh print document through the document printer
 * factory from the current page settings. Failures are logged and shown to the user instead of
 * being passed on.
 */
using System;
using System.ComponentModel;
using System.Drawing.Printing;
using GardeNor.Frame.Plugin.CoDeSys.Properties;
using GardeNor.Frame.Plugin.CoDeSys.Report;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.Report;
using GardeNor.Frame.Plugin.Logging;
using GardeNor.Frame.Plugin.Controls.Report;
using document = GardeNor.Frame.Plugin.Domain.Report.DocumentPrinterFactory;
using PrintDialog = System.Windows.Forms.PrintDialog;
using PageSetupDialog = System.Windows.Forms.PageSetupDialog;
using DialogResult = System.Windows.Forms.DialogResult;

namespace GardeNor.Frame.Plugin.ViewModel.Report
{
    public class ReportPrintModel: INotifyPropertyChanged
    {
        private PageSettings pageSettings;
        private readonly IPageSettingsService pageSettingsService;
        private readonly Action showPrinting;
        private readonly Action showCustomization;
        private readonly IProjectInformationService projectInformationService;

        private bool isShowingCustomization;

        /// <summary>
        /// Static, so every instance shares one busy state.
        /// </summary>
        private static readonly CanBeBusy busy = new CanBeBusy ();

        public IProject Project { get; private set; }

        public SimpleDelegateCommand PrintCommand { get; private set; }

        public SimpleDelegateCommand PrintPreviewCommand { get; private set; }

        public SimpleDelegateCommand PageSetupCommand { get; private set; }

        public ReportPrintModel (IPageSettingsService pageSettingsService, IProject project, Action showPrinting, Action showCustomization, IProjectInformationService projectInformationService)
        {
            this.pageSettingsService = pageSettingsService;
            this.showPrinting = showPrinting;
            this.showCustomization = showCustomization;
            this.projectInformationService = projectInformationService;
            this.Project = project;
            
            Initialize ();
        }

        /// <summary>
        /// Called by the constructor; calling it again recreates the commands and reloads the page
        /// settings from the service.
        /// </summary>
        public void Initialize()
        {
            this.PrintCommand      = new SimpleDelegateCommand (( sender,  args) => this.Print());
            this.PrintPreviewCommand    = new SimpleDelegateCommand (( sender,  args) => this.ShowPrintPreview());
            this.PageSetupCommand       = new SimpleDelegateCommand (( sender,  args) => this.ShowPageSetup());
            this.pageSettings           = pageSettingsService.GetPageSettings();
            // The loaded settings are given default printer settings, replacing the printer they
            // carried.
            this.pageSettings.PrinterSettings = new PrinterSettings();
        }

        public CanBeBusy Busy
        {
            get
            {
                return busy;
            }
        }

        public bool IsShowingCustomization
        {
            get
            {
                return this.isShowingCustomization;
            }
            // Only true calls showCustomization. Both notifications are raised because
            // IsShowingPrinting is derived from this flag.
            set
            {
                this.isShowingCustomization = value;

                if (this.isShowingCustomization == true)
                {
                    this.showCustomization ();
                }

                OnPropertyChanged("IsShowingCustomization");
                OnPropertyChanged("IsShowingPrinting");
            }
        }

        private void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
            	this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public bool IsShowingPrinting
        {
            get
            {
                return !this.IsShowingCustomization;
            }
            // Goes through IsShowingCustomization, which raises the notifications; showPrinting
            // then runs only for true.
            set
            {
                this.IsShowingCustomization = !value;

                if (value == true)
                {
                    this.showPrinting ();
                }
            }
        }

        /// <summary>
        /// The factory result is cast to DocumentPrinter. Any other implementation throws
        /// InvalidCastException, which the callers catch and report.
        /// </summary>
        private PrintDocument GetPrintDocument(PrinterSettings settings)
        {
            var factory = new document();
            return ((DocumentPrinter)factory.CreateDocumentPrinter(this.Project, settings, this.pageSettings, this.projectInformationService)).PrintDocument;
        }

        /// <summary>
        /// The dialog edits the same PrinterSettings instance that was given to the document
        /// factory. The document is built before the dialog opens and is disposed whether or not
        /// the user confirms.
        /// </summary>
        public void Print()
        {
            var printerSettings = new PrinterSettings();

            using (var dialog = new PrintDialog { AllowSomePages = true, PrinterSettings = printerSettings })
            {
                try
                {
                    using (var doc = GetPrintDocument(printerSettings))
                    {
                        if (dialog.ShowDialog() == DialogResult.OK)
                        {
                            doc.Print();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                    UserMessage.PromptError(ex.Message);
                }
            }
        }

        public void ShowPrintPreview()
        {
            // busy.BeBusyWhile receives the whole modal preview as its action.
            busy.BeBusyWhile(DoPrintPreview);
        }

        private void DoPrintPreview()
        {
            try
            {
                // The preview uses default printer settings, not the ones chosen in the print
                // dialog.
                using (var docPrinter = GetPrintDocument(new PrinterSettings()))
                {
                    using (var previewWindow = new PrintPreview { Document = docPrinter })
                    {
                        previewWindow.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                UserMessage.PromptError(ex.Message);
            }
        }

        public void ShowPageSetup()
        {
            // The dialog edits this.pageSettings directly and does not let the printer be changed;
            // the settings are saved to the service only on OK.
            using (var pageSetupDlg = new PageSetupDialog { AllowPrinter = false, AllowOrientation = true, PageSettings = this.pageSettings })
            {
                pageSetupDlg.EnableMetric = true;
                if (pageSetupDlg.ShowDialog() == DialogResult.OK)
                {
                    this.pageSettingsService.SetPageSettings(this.pageSettings);
                }
            }
        }

        /// <summary>
        /// Returns the listed paper size whose height and width equal the default's, or the
        /// default's own object when none match.
        /// </summary>
        public static PaperSize GetDefaultPaperSize(PrinterSettings printerSettings)
        {
            PaperSize defaultPaperSize = printerSettings.DefaultPageSettings.PaperSize;
            foreach (PaperSize paperSize in printerSettings.PaperSizes)
            {
                if (paperSize.Height.Equals(defaultPaperSize.Height) && paperSize.Width.Equals(defaultPaperSize.Width))
                    return paperSize;
            }
            return defaultPaperSize;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
