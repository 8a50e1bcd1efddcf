using LabelSetup.Enum;
using LabelSetup.RegistoryInfo;
using LabelSetup.Util;
using System;
using System.Globalization;
using System.Windows.Data;
using static PrinterPaperUtility.Win32Spooler.PrinterManager;

namespace LabelSetup.Converters
{
    /// <summary>
    /// Shows an option of the settings lists with the text of its GetPropertyString.
    /// </summary>
    public class EnumToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case PaperCutterPageType.Property page: return PaperCutterPageType.GetPropertyString(page);
                case PaperCutterDocType.Property doc: return PaperCutterDocType.GetPropertyString(doc);
                case TopSearch.Property topSearch: return TopSearch.GetPropertyString(topSearch);
                case PrintDensity.Property density: return PrintDensity.GetPropertyString(density);
                case PrintSpeed.Property speed: return PrintSpeed.GetPropertyString(speed);
                case PaperRotation.Property rotation: return PaperRotation.GetPropertyString(rotation);
                default: return value?.ToString() ?? "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// FormInfo1.pName is a field, which WPF cannot bind to, so the paper list shows it through this.
    /// </summary>
    public class FormInfoNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is FormInfo1 form ? form.pName : "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Shows a millimetre limit in inches, rounded to two decimals as the view model checks it.
    /// </summary>
    public class MmToInchConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((double)value / 25.4).ToRoundDecimal(2).ToString("F2");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
