/*
 * Maps a DayOfWeek to its French name by indexing a Sunday-first array, which lines up with the
 * enum, where Sunday is 0. Any other value converts to null, and ConvertBack looks the name up in
 * the same array.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace PeldaRix.Driver
{
    /// <summary>
    /// Shows a DayOfWeek as its French name, e.g. Monday as "Lundi".
    /// </summary>
    public class DayOfWeekToDayNameConverter : IValueConverter
    {
        private static readonly string[] DayNames = { "Dimanche", "Lundi", "Mardi", "Mercredi", "Jeudi", "Vendredi", "Samedi" };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DayOfWeek day ? DayNames[(int)day] : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (DayOfWeek)Array.IndexOf(DayNames, value as string);
        }
    }
}
