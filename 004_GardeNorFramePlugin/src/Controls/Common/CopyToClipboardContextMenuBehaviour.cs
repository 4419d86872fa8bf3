/*
 * Provides an attached boolean property for TextBlocks. Setting it to true installs a context menu
 * with a single localised copy item. The item's command copies the target of an enclosing
 * Hyperlink when the TextBlock is hosted in an InlineUIContainer, and otherwise copies the
 * TextBlock's text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using GardeNor.Frame.Plugin.Localisation;

namespace GardeNor.Frame.Plugin.Controls.Common
{
    public static class CopyToClipboardContextMenuBehaviour
    {
        public static readonly DependencyProperty RegisterCopyCommandProperty =
            DependencyProperty.RegisterAttached("RegisterCopyCommand",
            typeof(bool),
            typeof(CopyToClipboardContextMenuBehaviour),
            (new UIPropertyMetadata(false, RegisterCopyCommandChanged)));

        /// <summary>
        /// Runs on any change of the property; setting it to false removes the menu it installed;
        /// non-TextBlock targets are ignored.
        /// </summary>
        private static void RegisterCopyCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = d as TextBlock;
            if (textBlock == null)
                return;

            if (!(bool)e.NewValue)
            {
                if ((bool)e.OldValue)
                    textBlock.ContextMenu = null;
                return;
            }

            // Setting the property to true replaces whatever context menu the TextBlock already
            // has with a new one.
            var cm = new ContextMenu();
            var mi = new MenuItem
                     {
                         Header = new Loc("Properties:CopyToClipbboard_Menu").Text,
                         Command = new CopyCommand(textBlock)
                     };

            cm.Items.Add(mi);
            textBlock.ContextMenu = cm;
        }

        public static void SetRegisterCopyCommand(UIElement element, bool value)
        { }

        #region Nested type: CopyCommand

        private class CopyCommand : ICommand
        {
            private readonly TextBlock textBlock;

            public CopyCommand(TextBlock textBlock)
            {
                this.textBlock = textBlock;
            }

            #region ICommand Members

            /// <summary>
            /// Empty accessors, because CanExecute always returns true and never changes.
            /// </summary>
            public event EventHandler CanExecuteChanged {
                add {}
                remove {}
            }

            public void Execute(object parameter)
            {
                // Inside an InlineUIContainer without a Hyperlink parent or without a NavigateUri,
                // nothing is copied; it does not fall back to the text.
                var inlineUIContainer = textBlock.Parent as InlineUIContainer;
                if (inlineUIContainer != null)
                {
                    var hyperlink = inlineUIContainer.Parent as Hyperlink;
                    if (hyperlink != null && hyperlink.NavigateUri != null)
                        Clipboard.SetText(hyperlink.NavigateUri.ToString());
                }
                else
                    Clipboard.SetText(textBlock.Text);
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }
            #endregion
        }
        #endregion
    }
}
