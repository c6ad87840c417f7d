/*
 * Converts a value to a Visibility for WPF bindings: null, empty text and a true value hide the
 * element, and any other value shows it. A parameter of INVERT flips only the true/false result.
 * In the designer, or when the design-mode check throws, it always shows, and ConvertBack is not
 * supported.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.ComponentModel;

namespace CCFinder.Converters
{
    [ValueConversion(typeof(Boolean), typeof(Visibility))]    
    public class BoolToInverseVisibilityConverter: IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            bool inDesignTimeMode;
            try
            {
                // if Application.Current.MainWindow is null this method may throw an exception on startup.
                inDesignTimeMode = DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow);
                if (inDesignTimeMode)
                {
                    return Visibility.Visible;
                }
            }
            catch (Exception)
            {
                return Visibility.Visible;
            }
            
            if (value == null)
                return Visibility.Collapsed;
            String stringValue = value.ToString();
            if (String.IsNullOrEmpty(stringValue))
                return Visibility.Collapsed;

            // Any text other than TRUE in any letter case, such as 1 or yes, counts as false.
            // Example: true with no parameter gives Collapsed, and with the parameter invert it
            // gives Visible.
            bool boolValue = stringValue.ToUpper().Equals("TRUE");
            if ((parameter != null) && parameter.ToString().ToUpper().Equals("INVERT"))
                boolValue = !boolValue;

            return boolValue ? Visibility.Collapsed : Visibility.Visible;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
