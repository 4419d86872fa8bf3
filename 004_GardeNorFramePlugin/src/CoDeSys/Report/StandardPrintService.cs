/*
 * Renders a CODESYS project object into page images by finding an editor view that can print and
 * driving its print painter page by page. A view permission check comes first, then the object's
 * meta stub is resolved. A printable view factory is chosen, the default one first and then the
 * others in list order. A fresh view is created, bound to the object and loaded, and its painter
 * is wrapped in PrintPainter. Each page is painted into a new metafile through the internal
 * PrintContext, which carries the page rectangles and page counter across calls. Zero-height pages
 * are disposed and left out.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Printing;
using _3S.CoDeSys.Core.Views;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.Logging;
using GardeNor.Frame.Plugin.Util;

#endregion

namespace GardeNor.Frame.Plugin.CoDeSys.Report
{
    public class StandardPrintService : IPrintService
    {
        #region Methods

        /// <summary>
        /// Tries to print an editor using an IPrintable.
        /// </summary>
        /// <param name="maxWidth">The width of a page for actual printing.</param>
        /// <param name="maxHeight">The height of a page for actual printing.</param>
        /// <param name="measurementGraphics">Graphics used for determining the size of the editor contents when printed.</param>
        /// <param name="firstPageOffset">The area in the beginning of the first page that must be left out because it would otherwise be overlapped by the print title.</param>
        /// <returns>A list of Images, one per page of printout.</returns>
        public IList<Image> PrintToImage(IProjectItem projectItem, int maxWidth, int maxHeight, Graphics measurementGraphics, float firstPageOffset)
        {
            // When access is denied or no printable view exists, TryGetMetaFile returns an empty
            // list, so this returns an empty list too.
            IList<Metafile> result = TryGetMetaFile(projectItem, maxWidth, maxHeight, measurementGraphics, firstPageOffset);
            if (result.Count > 0)
                return result.Cast<Image>().ToList();
            return new List<Image>();
        }

        /// <summary>
        /// Checks, if the given project item is printable
        /// </summary>
        public bool IsPrintable(IProjectItem projectItem)
        {
            // This skips the view permission check that GetPrintPainter makes, so an item can
            // count as printable here and still produce no pages.
            return HasPrintPainter(projectItem);
        }

        /// <summary>
        /// The returned metafiles belong to the caller. Pages with zero height are disposed here
        /// and not included.
        /// </summary>
        public IList<Metafile> TryGetMetaFile(IProjectItem projectItem, int maxWidth, int maxHeight, Graphics measurementGraphics, float firstPageOffset)
        {
            List<Metafile> result = new List<Metafile>();
            PrintPainter printPainter = GetPrintPainter(projectItem);
            if (printPainter != null)
            {
                float factor = 2.54f; //used for scaling, 2.54 = UnitCm

                //Create PrintContext
                Rectangle pageRect = new Rectangle(0, 0, Convert.ToInt32(maxWidth * factor), Convert.ToInt32(maxHeight * factor));
                PrintContext printContext = new PrintContext
                {
                    FullPageRect = pageRect,
                    ThisPageRect = pageRect,
                    TypeOfPrint = PrintType.Report
                };

                bool bContinueDraw = true;
                // This counts every zero-height page over the whole run, not only consecutive
                // ones, because non-empty pages never reset it.
                int loopProtection = 0;

                int actualPage = 0;
                Metafile currentMetafile;

                //Draw until PrintPage returns false or until 200 empty pages were produced.
                //(The latter condition is there to avoid an endless loop.)
                while (bContinueDraw && loopProtection < 200)
                {
                    //the first page is shortened by the print title
                    int pageHeight = actualPage > 0 ? pageRect.Height : pageRect.Height - Convert.ToInt32(firstPageOffset * factor);

                    //Create PrintContext
                    printContext.ThisPageRect = new Rectangle(0, 0, pageRect.Width, pageHeight);

                    bContinueDraw = GetNextMetafile(factor, printPainter, printContext, measurementGraphics, out currentMetafile);
                    // An empty page still advances actualPage, so a painter whose first page is
                    // empty gets full-height pages afterwards.
                    if (currentMetafile.Height == 0)
                    {
                        loopProtection++;
                        currentMetafile.Dispose();
                    }
                    else
                    {
                        result.Add(currentMetafile);
                    }
                    actualPage++;
                }
            }

            return result;
        }

        private static bool GetNextMetafile(float factor, PrintPainter printPainter, PrintContext printContext, Graphics measurementGraphics, out Metafile metafile)
        {
            // Each page gets its own metafile built against measurementGraphics, so the pages stay
            // independent images.
            metafile = MetafileFactory.CreateMetafile(measurementGraphics);

            using (Graphics printGraphics = Graphics.FromImage(metafile))
            {
                // Drawing coordinates are in the enlarged units of the page rectangle, and this
                // scale maps them back to the original size.
                printGraphics.PageScale = 1.0f / factor;

                printContext.Graphics = printGraphics;
                // The counter is increased before painting, so starting from the default of 0 the
                // first page is painted as page 1.
                printContext.CurrentPage++;

                int consumedHeight;
                // consumedHeight is ignored. Only the continue flag decides whether another page
                // is requested.
                bool result = printPainter.PrintPage(printContext, out consumedHeight);

                return result;
            }
        }

        public PrintPainter GetPrintPainter(IProjectItem projectItem)
        {
            // The permission check runs first. On denial the error is already posted and null is
            // returned, so no pages are produced.
            return ProcessPrintingRights(projectItem) ? GetPrintPainter(GetStubFromProjectItem(projectItem)) : null;
        }

        public bool HasPrintPainter(IProjectItem projectItem)
        {
            return HasPrintPainter(GetStubFromProjectItem(projectItem));
        }

        public bool HasPrintPainter(IMetaObjectStub metaObject)
        {
            // A new view factory manager is created for each call, and every factory tested
            // creates and disposes a view, so this check is not cheap.
            return GetPrintableEditorViewFactory(metaObject, CreateViewFactoryManager()) != Guid.Empty;
        }

        public static Metafile GetErrorMessageMetafile(string message)
        {
            // The font and graphics are disposed before returning, so the metafile holds the
            // finished drawing and belongs to the caller.
            Metafile metafile = MetafileFactory.CreateMetafileWithPrinterResolution();

            using (Font font = new Font("Arial", 10, FontStyle.Bold))
            {
                using (Graphics g = metafile.GetGraphics())
                {
                    g.DrawString(message, font, Brushes.Red, 0, 0);
                }
            }

            return metafile;
        }

        /// <summary>
        /// Gets a request that is to be passed as a parameter to print()
        /// </summary>
        /// <param name="metaObjectStub">The IMetaObjectStub.</param>
        /// <returns>A request object.</returns>
        private static object GetPrintable(IMetaObjectStub metaObjectStub)
        {
            IViewFactoryManager viewFactoryManager = CreateViewFactoryManager();

            // This repeats the factory search and then creates a fresh view from the chosen
            // factory, because the views built while searching were already disposed.
            Guid factoryGuid = GetPrintableEditorViewFactory(metaObjectStub, viewFactoryManager);
            return CreatePrintableFromFactory(factoryGuid, viewFactoryManager);
        }

        private static PrintPainter GetPrintPainter(IMetaObjectStub metaObject)
        {
            object printable = GetPrintable(metaObject);
            try
            {
                if (printable != null)
                    return GetPrintPainterFromPrintable(printable, metaObject);
            }
            finally
            {
                // The view is disposed once the painter has been created, whether creation
                // returned a painter, returned null or failed.
                IDisposable disposable = printable as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }

            return null;
        }

        private static PrintPainter GetPrintPainterFromPrintable(object printable, IMetaObjectStub metaObject)
        {
            IEditor editor = null;

            if (printable is IEditorView)
                editor = ((IEditorView)printable).Editor;
            else if (printable is IModalEditorView)
                editor = ((IModalEditorView)printable).Editor;

            // The editor is bound to this object and loaded before the painter is created, so the
            // painter draws this object's data and not an empty view.
            if (editor != null)
            {
                editor.SetObject(metaObject.ProjectHandle, metaObject.ObjectGuid);
                editor.GetObjectToRead();
                editor.Reload();
            }

            try
            {
                object currentPrintPainter = null;

                if (printable is IPrintable)
                    currentPrintPainter = ((IPrintable)printable).CreatePrintPainter(-1, 0);
                else if (printable is IPrintableEx)
                    currentPrintPainter = ((IPrintableEx)printable).CreatePrintPainter(-1, 0);

                if (currentPrintPainter != null) //null, if the editor has no printable content 
                    return new PrintPainter(currentPrintPainter);
            }
            catch (Exception ex)
            {
                // Failure is logged and shown to the user, then null is returned, so printing
                // yields no pages and no exception.
                string messageText = string.Format(new Loc("Report:CreatePrintPainterFailed").Text, metaObject.Name, ex.Message);
                Log.Error(messageText);
                Log.Error(ex);

                UserMessage.PromptError(messageText);
            }

            return null;
        }

        /// <summary>
        /// Creates an instance of an editor to be printed.
        /// </summary>
        /// <returns>printable editor or null</returns>
        private static object CreatePrintableFromFactory(Guid factoryGuid, IViewFactoryManager viewFactoryManager)
        {
            object view = null;
            IEditorViewFactory factory = viewFactoryManager.GetEditorViewFactory(factoryGuid);

            if (factory == null)
                return null;

            if (factory is IModelessEditorViewFactory)
            {
                IEditorView modelessEditorView = ((IModelessEditorViewFactory)factory).Create();

                // Only a printable view is returned, and the caller disposes it. A view that
                // cannot print is disposed here, its control first, so nothing stays alive.
                if (modelessEditorView is IPrintableEx || modelessEditorView is IPrintable)
                {
                    view = modelessEditorView;
                }
                else
                {
                    modelessEditorView.Control.Dispose();
                    if (modelessEditorView is IDisposable)
                    {
                        ((IDisposable)modelessEditorView).Dispose();
                    }
                }
            }
            else if (factory is IModalEditorViewFactory)
            {
                IModalEditorView modalEditorView = ((IModalEditorViewFactory)factory).Create();

                if (modalEditorView is IPrintableEx || modalEditorView is IPrintable)
                {
                    view = modalEditorView;
                }
                else
                {
                    // The same cleanup applies to modal views, with the form disposed first.
                    modalEditorView.Form.Dispose();
                    if (modalEditorView is IDisposable)
                    {
                        ((IDisposable)modalEditorView).Dispose();
                    }
                }
            }

            return view;
        }

        private static Guid GetPrintableEditorViewFactory(IMetaObjectStub stub, IViewFactoryManager viewFactoryManager)
        {
            // The default factory is used when it can print. Otherwise the first printable factory
            // in list order is chosen, and Guid.Empty means none can print.
            Guid defaultEditorViewFactory = viewFactoryManager.GetDefaultEditorViewFactory(stub.ObjectType,
                                                                                           stub.EmbeddedObjectTypes);

            if (defaultEditorViewFactory != Guid.Empty &&
                CanFactoryCreatePrintableEditor(defaultEditorViewFactory, viewFactoryManager))
            {
                return defaultEditorViewFactory;
            }

            Guid[] editorViewFactories = viewFactoryManager.GetEditorViewFactories(stub.ObjectType,
                                                                                   stub.EmbeddedObjectTypes);

            foreach (Guid guid in editorViewFactories)
            {
                if (CanFactoryCreatePrintableEditor(guid, viewFactoryManager))
                    return guid;
            }

            return Guid.Empty;
        }

        private static IViewFactoryManager CreateViewFactoryManager()
        {
            // A new manager is created per call. The as-cast gives null rather than throwing when
            // the component is not a view factory manager.
            return
                ComponentManager.Singleton.CreateInstance(new Guid("b744c7b9-86e1-47e3-ac32-44b756de8a2b")) as IViewFactoryManager;
        }

        private static IMetaObjectStub GetStubFromProjectItem(IProjectItem projectItem)
        {
            return SystemInstances.ObjectMgr.GetMetaObjectStub(projectItem.Project.Handle, projectItem.Id);
        }

        private static bool CanFactoryCreatePrintableEditor(Guid editorViewFactoryGuid, IViewFactoryManager viewFactoryManager)
        {
            IEditorViewFactory viewFactory = viewFactoryManager.GetEditorViewFactory(editorViewFactoryGuid);
            if (viewFactory == null)
                return false;

            if (viewFactory is IModelessEditorViewFactory)
            {
                // Printability is tested by creating a real view and disposing it at once. The
                // type checks afterwards only look at the view's type, not its state.
                IEditorView view = ((IModelessEditorViewFactory)viewFactory).Create();
                view.Control.Dispose();
                if (view is IDisposable)
                {
                    (view as IDisposable).Dispose();
                }
                return view is IPrintable || view is IPrintableEx;
            }

            if (viewFactory is IModalEditorViewFactory)
            {
                IModalEditorView view = ((IModalEditorViewFactory)viewFactory).Create();
                view.Form.Dispose();
                if (view is IDisposable)
                {
                    (view as IDisposable).Dispose();
                }
                return view is IPrintable || view is IPrintableEx;
            }

            return false;
        }



        private static bool ProcessPrintingRights(IProjectItem item)
        {
            // Access is checked only when the engine supports IEngine2. Otherwise printing is
            // allowed.
            var engine = SystemInstances.Engine as IEngine2;
            if (engine != null)
            {
                var result = engine.CheckObjectAccess(item.Project.Handle, item.Id, ObjectPermissionKind.View);
                // A non-null result means access is denied. Its message is posted here, so callers
                // only see false.
                if (result != null)
                {
                    SystemInstances.Engine.MessageService.Error(result.Message);
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region print painter classes

        /// <summary>
        /// Used internally with a metafile graphics as <see cref="IPrintContext.Graphics" />
        /// to determine the size of an editor's contents when printed.
        /// </summary>
        internal class PrintContext : IPrintContext2
        {
            int _currentPage;
            Rectangle _fullPageRect;
            Graphics _graphics;
            Rectangle _thisPageRect;
            PrintType _typeOfPrint;

            #region IPrintContext Members

            public bool AddCaption(string caption, int relativeCaptionLevel, int startPosition, out int consumedHeight)
            {
                // Reports success and zero consumed height without drawing, so painters that add
                // captions continue with no space taken for them.
                consumedHeight = 0;

                return true;
            }

            public int CurrentPage
            {
                get
                {
                    return _currentPage;
                }
                set
                {
                    _currentPage = value;
                }
            }

            public Rectangle FullPageRect
            {
                get
                {
                    return _fullPageRect;
                }
                set
                {
                    _fullPageRect = value;
                }
            }

            public Graphics Graphics
            {
                get
                {
                    return _graphics;
                }
                set
                {
                    _graphics = value;
                }
            }

            public Rectangle ThisPageRect
            {
                get
                {
                    return _thisPageRect;
                }
                set
                {
                    _thisPageRect = value;
                }
            }

            public PrintType TypeOfPrint
            {
                get
                {
                    return _typeOfPrint;
                }
                set
                {
                    _typeOfPrint = value;
                }
            }

            public void AddToGlossary(string[] glossaryEntry)
            {
                // This only writes a console line, and the glossary entries are discarded.
                Console.WriteLine("-------------------------------- PrintContext.AddToGlossary called");
            }
            #endregion IPrintContext Members
        }

        /// <summary>
        /// This class encapsulates both, the CoDeSys functions IPrintable.PrintPage and IPrintableEx.PrintPage.
        /// </summary>
        public class PrintPainter : IPrintPainterEx
        {
            /// <summary>
            /// The constructor sets exactly one of these two fields, and the other stays null.
            /// </summary>
            private readonly IPrintPainter painter;
            private readonly IPrintPainterEx painterEx;

            public PrintPainter(object painter)
            {
                // An object that implements both interfaces is handled as IPrintPainter. Any other
                // type throws.
                if (painter is IPrintPainter)
                    this.painter = (IPrintPainter)painter;
                else if (painter is IPrintPainterEx)
                    this.painterEx = (IPrintPainterEx)painter;
                else throw new ArgumentNullException("painter must be IPrintPainter[Ex]");
            }

            public bool PrintPage(IPrintContext context, out int consumedHeight)
            {
                if (painter != null)
                    return painter.PrintPage(context.Graphics, context.ThisPageRect, out consumedHeight);
                if (painterEx != null)
                    return painterEx.PrintPage(context, out consumedHeight);

                consumedHeight = 0;
                return false;
            }
        }
        #endregion
    }
}
