/*
 * A Xamarin.Forms value converter that turns a bound string into a button color. A non-empty
 * string gives the accent color and anything else gives a gray disabled color. The converter works
 * one way only, because ConvertBack throws NotImplementedException.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace TelreTo
{
    public class SaveButtonStringToColorConverter : IValueConverter
    {
        private Color defaultColor;
        private Color disabledColor;

        public SaveButtonStringToColorConverter()
        {
            // Both branches assign the same two colors. The split only allows the platforms to
            // differ later.
            if (Device.RuntimePlatform == Device.Android)
            {
                defaultColor = Color.Accent;
                // https://developer.android.com/guide/practices/ui_guidelines/material-design/colors.html#colors-gray
                disabledColor = Color.FromHex("#C7C7CC");
            }
            else
            {
                defaultColor = Color.Accent;
                // https://developer.apple.com/ios/human-interface-guidelines/visual-design/color/
                disabledColor = Color.FromHex("#C7C7CC");
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The "as string" cast makes any non-string value null, so, for example, a bound
            // number is treated as empty and gets the disabled color.
            if (!string.IsNullOrEmpty((value as string)))
            {
                return defaultColor;
            }
            return disabledColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
