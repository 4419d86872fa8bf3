/*
 * Hosts a print preview showing the PrintDocument of a ReportCustomizationModel taken from
 * DataContext, and swaps in the new document whenever the model reports that its PrintDocument
 * property changed. Dispose detaches the events and disposes and unregisters the preview host.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.Controls.Common;
using GardeNor.Frame.Plugin.ViewModel.Report;
using PrintDocument = System.Drawing.Printing.PrintDocument;

namespace GardeNor.Frame.Plugin.Controls.Report
{
    public partial class ReportCustomizationControl : UserControl, IDisposable
    {
        private ReportCustomizationModel model;

        public ReportCustomizationControl()
        {
            InitializeComponent();
            
            Loaded += ReportCustomizationControl_Loaded;
        }

        private void ReportCustomizationControl_Loaded(object sender, RoutedEventArgs e)
        {

            // Loaded can fire more than once, for example when the control re-enters the visual
            // tree, so the handler is removed from the old model before subscribing again.
            if (model != null)
                model.PropertyChanged -= model_PropertyChanged;
            // The hard cast assumes DataContext holds a ReportCustomizationModel by the time the
            // control is loaded.
            model = (ReportCustomizationModel) DataContext;
            model.PropertyChanged += model_PropertyChanged;
            SetPrintDocument();
        }

        private void SetPrintDocument()
        {
            PrintDocument newPrintDocument = model.PrintDocument;
            PrintDocument currentPrintDocument = PrintPreview.Document;
            // The old document is detached from the preview before it is disposed, so the preview
            // never holds a disposed document.
            if (currentPrintDocument != null)
            {
                PrintPreview.Document = null;
                currentPrintDocument.Dispose();
            }

            PrintPreview.Document = newPrintDocument;
            // Forces the preview to render the newly assigned document.
            PrintPreview.InvalidatePreview();
        }

        private void model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PrintDocument")
            {
                SetPrintDocument();
            }
        }

        public void Dispose()
        {
            Loaded -= ReportCustomizationControl_Loaded;
            if (model != null)
                model.PropertyChanged -= model_PropertyChanged;
            Text1Textbox.Focus();
            Text2Textbox.Focus();
            DataContext = null;
            PrintPreviewHost.Dispose();
            DisposeWindowsFormsHost.Unregister(PrintPreviewHost);
        }
    }
}
