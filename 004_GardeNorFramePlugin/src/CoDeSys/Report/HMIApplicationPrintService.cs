/*
 * Produces report pages for HMI application objects. The object is asked to write its reports as
 * HTML into a temporary folder. Every HTML file found there is rendered into metafile pages sized
 * to the given bounds, and the pages are returned as images. A failure in report generation shows
 * an error message to the user and returns an empty list, while a render timeout becomes a single
 * error page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Ink;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using log4net;
using log4net.Core;
using JaldeMex.M_SolutionDesigner.Constants;
using JaldeMex.M_SolutionDesigner.VijeoDesignerIntegration;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.Logging;
using GardeNor.Frame.Plugin.Util;

namespace GardeNor.Frame.Plugin.CoDeSys.Report
{
    public class HMIApplicationPrintService : IPrintService
    {
        public IList<Image> PrintToImage(IProjectItem projectItem, int maxWidth, int maxHeight, Graphics measurementGraphics, float firstPageOffset)
        {
            IMetaObject metaObject = GetMetaObjectFromProjectItem(projectItem);
            // IsPrintable checks a different interface, so this cast is still needed. Objects that
            // do not implement IHMIApplicationReporting yield an empty list without any message.
            IHMIApplicationReporting reporting = metaObject.Object as IHMIApplicationReporting;

            if (reporting != null)
            {
                // The temporary folder and its generated HTML exist only for this using block, so
                // all rendering has to happen inside it.
                using (DisposableFolder tempDirectory = new DisposableFolder())
                {
                    bool worked = LetVijeoCreateHtmlFilesIfItCan(reporting, tempDirectory.Directory);
                    
                    if (!worked)
                    {
                        string message = string.Format(new Loc("Report:ReportPrinting_Vijeo_Cannot_Print").Text, projectItem.Name);
                        UserMessage.Error(message);
                        UserMessage.PromptError(message);

                        return new List<Image>();
                    }

                    var allMetafiles = new List<Metafile>();

                    string[] htmlFiles = CollectHtmlFiles(tempDirectory.Directory);
                    // Pages from all files are concatenated in the order Directory.GetFiles
                    // returns them, which the file system determines.
                    htmlFiles.ToList().ForEach(file =>
                    {
                        var generatedMetafiles = CreateMetaFiles(file, maxWidth, maxHeight, firstPageOffset);
                        allMetafiles.AddRange(generatedMetafiles);
                    });
                    
                    return allMetafiles.Cast<Image>().ToList();
                }
            }

            return new List<Image>();
        }

        private static bool LetVijeoCreateHtmlFilesIfItCan(IHMIApplicationReporting reporting, string tempDirectory)
        {
            try
            {
                reporting.GenerateAllReports(tempDirectory);

                return true;
            }
            catch (Exception ex)
            {
                Log.Error("Vijeo threw exception while printing", ex);
                
                return false;
            }
        }

        private static IList<Metafile> CreateMetaFiles(string file, int maxWidth, int maxHeight, float firstPageOffset)
        {
            try
            {
                return MetafileFactory.CreateMetafilePagesFromWebpage(file, maxWidth, maxHeight, firstPageOffset, 100);
            }
            catch (TimeoutException ex)
            {
                Log.Error(ex);

                // A timeout becomes one error page for this file, so the remaining files still
                // print. Other exceptions propagate to the caller.
                return new List<Metafile> { StandardPrintService.GetErrorMessageMetafile(ex.Message) };
            }
        }

        private static string[] CollectHtmlFiles(string directory)
        {
            return Directory.GetFiles(directory, "*.html", SearchOption.AllDirectories);
        }

        public bool IsPrintable(IProjectItem projectItem)
        {
            return projectItem.UnderlyingObjectIsOfType<IHMIApplicationObject>();
        }

        private static IMetaObject GetMetaObjectFromProjectItem(IProjectItem projectItem)
        {
            return SystemInstances.ObjectMgr.GetObjectToRead(projectItem.Project.Handle, projectItem.Id);
        }
    }
}
