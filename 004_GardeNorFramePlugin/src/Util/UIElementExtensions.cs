/*
 * Copies the children of a UIElementCollection into a new List<UIElement>, so callers can use list
 * operations or change the collection while looping over the copy.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace GardeNor.Frame.Plugin.Util
{
    public static class UIElementExtensions
    {
        public static List<UIElement> ToList(this UIElementCollection collection)
        {
            var elements = new List<UIElement>();

            foreach (UIElement element in collection)
            {
                elements.Add(element);
            }

            return elements;
        }
    }
}
