/*
 * View model exposing a ReportCustomization for data binding. Each header, footer and text setter
 * writes through to the customization and then raises PropertyChanged for PrintDocument only. The
 * PrintDocument getter asks the preview printer for a page on every read, so a binding refresh
 * picks up the latest values. Logo commands store or delete the picture through the picture
 * service under the customization's logo key, then raise Image, HasImage and PrintDocument
 * together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using System.Drawing.Printing;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.Report;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.ViewModel;

namespace GardeNor.Frame.Plugin.ViewModel.Report
{
    public class ReportCustomizationModel : INotifyPropertyChanged
    {
        public static readonly string KEY_FOR_AUXILIARY_PROPERTIES = "ReportCustomizationProperties";

        private readonly IProject project;
        private readonly IAuxiliaryPictureService pictureService;
        private readonly IPreviewPagePrinter previewPagePrinter;
        private readonly ReportCustomization customization;

        public ReportCustomizationModel(IProject project, IProperties properties, IAuxiliaryPictureService pictureService, IPreviewPagePrinter previewPagePrinter)
        {
            this.project = project;
            this.pictureService = pictureService;
            this.previewPagePrinter = previewPagePrinter;

            customization = new ReportCustomization(project, properties, pictureService);
        }

        /// <summary>
        /// Raises no notification for LeftHeaderContent itself; the same holds for the other
        /// header, footer and text setters.
        /// </summary>
        public string LeftHeaderContent
        {
            get
            {
                return customization.LeftHeaderContent;
            }
            set
            {
                customization.LeftHeaderContent = value;
                OnPropertyChangedPrintDocument();
            }
        }

        public string CenterHeaderContent
        {
            get
            {
                return customization.CenterHeaderContent;
            }
            set
            {
                customization.CenterHeaderContent = value;
                OnPropertyChangedPrintDocument();
            }
        }

        public string RightHeaderContent
        {
            get
            {
                return customization.RightHeaderContent;
            }
            set
            {
                customization.RightHeaderContent = value;
                OnPropertyChangedPrintDocument();
            }
        }

        public string LeftFooterContent
        {
            get
            {
                return customization.LeftFooterContent;
            }
            set
            {
                customization.LeftFooterContent = value;
                OnPropertyChangedPrintDocument();
            }
        }

        public string CenterFooterContent
        {
            get
            {
                return customization.CenterFooterContent;
            }
            set
            {
                customization.CenterFooterContent = value;
                OnPropertyChangedPrintDocument();
            }
        }

        public string RightFooterContent
        {
            get
            {
                return customization.RightFooterContent;
            }
            set
            {
                customization.RightFooterContent = value;
                OnPropertyChangedPrintDocument();
            }
        }

        public IList<string> ContentOptions
        {
            // Returns a fresh list copied from the customization's options, so callers' edits to
            // it do not reach the customization.
            get { return new List<string>(customization.ContentOptions); }
        }

        public ReportCustomization Customization { get { return customization; } }

        /// <summary>
        /// Not cached: every read calls CreatePreviewPage again, which is what the PrintDocument
        /// notifications depend on.
        /// </summary>
        public System.Drawing.Printing.PrintDocument PrintDocument { get { return previewPagePrinter.CreatePreviewPage(); } }

        public bool ShouldPrintInFooter
        {
            get { return customization.ShouldPrintInFooter; }
        }

        public string Text1
        {
            get { return customization.Text1; }
            set { 
                customization.Text1 = value;
                OnPropertyChangedPrintDocument();
            }
        }

        private void OnPropertyChangedPrintDocument()
        {
            OnPropertyChanged("PrintDocument");
        }

        public string Text2
        {
            get { return customization.Text2; }
            set {
                customization.Text2 = value;
                OnPropertyChangedPrintDocument();
            }
        }

        public Image Image
        {
            get { 
                return customization.Image;
            }
        }

        public byte[] GetImageAsByteArray()
        {
            return customization.GetImageAsByteArray();
        }

        public bool HasImage
        {
            get { return customization.HasImage; }
        }

        /// <summary>
        /// A new command object is created on each read; this command and ChangeLogoCommand both
        /// run AddOrChangeLogo.
        /// </summary>
        public ICommand AddLogoCommand
        {
            get { return new SimpleDelegateCommand((object sender, EventArgs args) => AddOrChangeLogo()); }
        }

        /// <summary>
        /// The notifications are raised after the picture service call returns, whether or not a
        /// file was chosen, so bound views re-read Image and HasImage either way.
        /// </summary>
        private void AddOrChangeLogo()
        {
            pictureService.LetUserSelectAndSave(project, ReportCustomization.AUXILIARY_KEY_FOR_LOGO, GetTitle(), GetFilter(), GetInitialDirectory(), true);
            OnPropertyChanged("Image");
            OnPropertyChanged("HasImage");
            OnPropertyChangedPrintDocument();
        }

        private static string GetFilter()
        {
            // Builds a two-entry file dialog filter in "text|pattern" pairs. With localized texts
            // "JPEG" and "All", the result is "JPEG (*.jpg)|*.jpg|All (*.*)|*.*".
            var filter = string.Format(
                "{0} (*.jpg)|*.jpg|" +
                "{1} (*.*)|*.*",
                    new Loc("Properties:CustomerImage_AddCustomerImage_JpgFiles_txt").Text,
                    new Loc("Properties:CustomerImage_AddCustomerImage_AllFiles_txt").Text
                );

            return filter;
        }

        private static string GetTitle()
        {
            return new Loc("Report:Select_Logo_Dialog_Title").Text;
        }

        private static string GetInitialDirectory()
        {
            // SpecialFolder.Personal is the user's Documents folder, used as the dialog's starting
            // directory.
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        }

        public ICommand RemoveLogoCommand
        {
            get
            {
                // Deletes under the same key that AddOrChangeLogo saves to, then raises the same
                // three notifications.
                return new SimpleDelegateCommand((object sender, EventArgs args) =>
                    {
                        pictureService.Delete(project, ReportCustomization.AUXILIARY_KEY_FOR_LOGO, true);
                        OnPropertyChanged("Image");
                        OnPropertyChanged("HasImage");
                        OnPropertyChangedPrintDocument();
                    });
            }
        }

        public ICommand ChangeLogoCommand
        {
            get { return new SimpleDelegateCommand((object sender, EventArgs args) => AddOrChangeLogo()); }
        }

        public IList<string> LocationOptions
        {
            // Unlike ContentOptions, this hands out what the customization returns without copying
            // it.
            get { return customization.LocationOptions; }
        }

        /// <summary>
        /// Checks for subscribers first, since invoking an event with no handlers would dereference
        /// null.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
