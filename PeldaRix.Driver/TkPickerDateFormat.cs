/*
 * Names four picker date formats: full, month, year, month and year.
 */
using PeldaRix.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PeldaRix.Driver
{
    public enum TkPickerDateFormat { Full, Month, Year, MonthAndYear }
}
