using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Automation;

namespace GardeNor.Frame.Plugin.Controls.ValueConversions
{
    /// <summary>
    /// Converter for setting AutomationIds of columns with names. 
    /// Enables the use of unique names in existing branches. 
    /// Without it the DataContext was used as unique name, but this wont work for unique names of columns.
    /// </summary>
    public class MultiAutomationIdConverter : IMultiValueConverter
    {
        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            // values[0] must be non-null. When a second value is given, it must be a
            // FrameworkElement or the cast throws.
            var res = values[0].ToString();
            if (values.Length > 1)
            {
                res += ((FrameworkElement)values[1]).GetValue(AutomationProperties.HelpTextProperty) ?? "";
                res += values[1].GetType().Name;
            }
            res += parameter ?? "";
            // All spaces are removed, so for example "My Col" + "Button" + "x" gives
            // "MyColButtonx".
            return res.Replace(" ", "");
        }

        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Converts a bool value like 'Visibility' to represent it as a column span in case it is not visible.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Int32))]
    public class VisibilityToColumnSpanConverter : IValueConverter
    {
        /// <summary>
        /// The default is 0, so unless SpanWhenNotVisible is set, false produces a span of 0.
        /// </summary>
        private Int32 spanWhenNotVisible;

        public Int32 SpanWhenNotVisible
        {
            set
            {
                spanWhenNotVisible = value;
            }
        }

        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // True gives a span of 1. A null or non-bool value throws.
            return (bool)value ? 1 : spanWhenNotVisible;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
