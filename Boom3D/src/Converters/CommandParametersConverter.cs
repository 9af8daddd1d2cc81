using System;
using System.Globalization;
using System.Windows.Data;

namespace Boom3D.Converters
{
    /// <summary>
    /// Hands the bound values on as one object array, for a command that takes several
    /// parameters (RadioItemViewModel.PlayRadio: the station and its ListViewItem).
    /// </summary>
    public class CommandParametersConverter : IMultiValueConverter
    {
        public static CommandParametersConverter Instance = new CommandParametersConverter();

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) => values.Clone();

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
