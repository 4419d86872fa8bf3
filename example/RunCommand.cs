using System;
using System.IO;
using System.Reflection;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;

namespace Example
{
    /// <summary>
    /// run: starts the frame as the host does at start-up: the customization providers of the
    /// plug-ins are created, then the frame plug-in's IRunnable is created by its type GUID through
    /// the component manager and run; it builds the services and the workflows and shows the main
    /// window until that is closed. The main window is WPF, which does not run under Mono: the
    /// command then says so and ends with exit code 3.
    /// </summary>
    public static class RunCommand
    {
        private static readonly Guid FrameRunnerTypeGuid = new Guid("{E4E42F91-B148-42be-A9D9-F25C1FF2BEAB}");
        private static readonly string[] WpfAssemblies = { "PresentationFramework", "PresentationCore", "WindowsBase", "System.Xaml", "WindowsFormsIntegration" };

        public static int Run(string[] args, TextWriter output)
        {
            if (args.Length != 0)
            {
                output.WriteLine("usage: run");
                return 2;
            }
            foreach (Guid provider in ComponentManager.Singleton.FindTypeGuids(typeof(IOEMCustomizationProvider)))
                ComponentManager.Singleton.CreateInstance(provider);
            IRunnable runnable;
            try
            {
                runnable = (IRunnable)ComponentManager.Singleton.CreateInstance(FrameRunnerTypeGuid);
            }
            catch (TypeNotFoundException e)
            {
                output.WriteLine("The frame's runner is not loaded: {0}", e.Message);
                return 1;
            }
            try
            {
                runnable.Run();
            }
            catch (Exception) when (MissingWpfAssembly() != null)
            {
                output.WriteLine("The frame's main window is WPF, which does not run here ({0} is not to be had under Mono).", MissingWpfAssembly());
                return 3;
            }
            output.WriteLine("The frame's main window was closed.");
            return 0;
        }

        /// <summary>The first WPF assembly that cannot be loaded here, else null.</summary>
        private static string MissingWpfAssembly()
        {
            foreach (string assembly in WpfAssemblies)
            {
                try
                {
                    Assembly.Load(assembly + ", Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
                }
                catch (IOException)
                {
                    return assembly;
                }
            }
            return null;
        }
    }
}
