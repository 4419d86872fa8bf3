/*
 * Context help through an attached HelpKey property. A class-wide binding of the Help command on
 * every FrameworkElement calls ShowHelp on the command's source. ShowHelp walks up the tree until
 * it finds a key, then falls back to a registered top-level provider, and passes the result to a
 * help service. The top-level provider's key can be replaced for a while and restored, with one
 * saved key. RegisterTopParentHelpProvider must run first; otherwise the replace and the fallback
 * do nothing.
 */
using GardeNor.Frame.Plugin.CoDeSys;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace GardeNor.Frame.Plugin.Domain.Help
{
    class OnlineHelpProvider
    {
        public static readonly DependencyProperty HelpKeyProperty;
        private static readonly IHelpService _helpService;
        private static DependencyObject _topParentHelpProvider;
        /// <summary>
        /// Holds only one saved key. A second SetTopParentHelpTopic before Restore overwrites it
        /// with the key the first call set, so the two calls must be paired.
        /// </summary>
        private static string _oldHelpKey;

        static OnlineHelpProvider()
        {
            // Registered once for the FrameworkElement class, so every element in the application
            // routes Help to Executed.
            CommandBinding helpCommandBinding = new CommandBinding(ApplicationCommands.Help, Executed);
            HelpKeyProperty = DependencyProperty.RegisterAttached("HelpKey", typeof(string), typeof(OnlineHelpProvider));

            _helpService = new HelpService();
            CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement), helpCommandBinding);
        }

        public static string GetHelpKey(DependencyObject dependencyObject)
        {
            return (string)dependencyObject.GetValue(HelpKeyProperty);
        }

        public static void SetHelpKey(DependencyObject dependencyObject, string value)
        {
            dependencyObject.SetValue(HelpKeyProperty, value);
        }


        /// <summary>
        /// Does nothing if no top provider is registered or if the argument is null. The old key is
        /// saved only when it is a string.
        /// </summary>
        public static void SetTopParentHelpTopic(DependencyObject dependencyObject)
        {
            if (_topParentHelpProvider != null && dependencyObject != null)
            {
                var oldHelpKey = _topParentHelpProvider.GetValue(HelpKeyProperty);

                if (oldHelpKey is string)
                {
                    _oldHelpKey = oldHelpKey as string;
                }

                _topParentHelpProvider.SetValue(HelpKeyProperty, GetHelpKey(dependencyObject));
            }
        }

        /// <summary>
        /// Restores the key only once, and only if a key was saved. Clearing the saved key makes a
        /// repeated call do nothing.
        /// </summary>
        public static void RestorePreviousTopParentHelpTopic()
        {
            if (_oldHelpKey != null)
            {
                _topParentHelpProvider.SetValue(HelpKeyProperty, _oldHelpKey);

                _oldHelpKey = null;
            }
        }

        private static void Executed(object sender, ExecutedRoutedEventArgs args)
        {
            // Marks the command handled when help was shown.
            args.Handled = ShowHelp(args.OriginalSource);
        }

        /// <summary>
        /// Returns true for any DependencyObject, because _helpService is created in the static
        /// constructor. The help service may receive a null key when no key is found anywhere.
        /// </summary>
        public static bool ShowHelp(object helpObject)
        {
            DependencyObject currentHelpProvider = helpObject as DependencyObject;
            if (currentHelpProvider != null)
            {
                string helpKey = GetHelpKey(currentHelpProvider);

                if (helpKey == null)
                {
                    while (helpKey == null && currentHelpProvider != null)
                    {
                        // Visual and Visual3D nodes are walked in the visual tree; other nodes,
                        // such as content elements, in the logical tree. The loop stops at the
                        // first key or at the root.
                        currentHelpProvider = (currentHelpProvider is Visual || currentHelpProvider is System.Windows.Media.Media3D.Visual3D)
                            ? VisualTreeHelper.GetParent(currentHelpProvider)
                            : LogicalTreeHelper.GetParent(currentHelpProvider);

                        if (currentHelpProvider != null)
                        {
                            helpKey = GetHelpKey(currentHelpProvider);
                        }
                    }

                    if (helpKey == null && _topParentHelpProvider != null)
                    {
                        helpKey = GetHelpKey(_topParentHelpProvider);
                    }
                }

                if (_helpService != null)
                {
                    _helpService.ShowContextSensitiveHelp(helpKey);
                    return true;
                }
            }
            return false;
        }

        public static void RegisterTopParentHelpProvider(DependencyObject topParentHelpProvider)
        {
            _topParentHelpProvider = topParentHelpProvider;
        }
    }
}
