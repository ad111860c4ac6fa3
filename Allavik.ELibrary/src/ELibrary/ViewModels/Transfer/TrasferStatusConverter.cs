/*
 * Turns a transfer status into a short Korean label for display bindings; converting back is not
 * supported.
 */
namespace Allavik.ELibrary.ViewModels.Transfer
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class TrasferStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a TrasferStatus, null included, becomes null.
            if (!(value is TrasferStatus))
            {
                return null;
            }

            var trasferStatus = (TrasferStatus)value;

            switch (trasferStatus)
            {
                case TrasferStatus.Waiting:
                    return "대기";
                case TrasferStatus.Progress:
                    return "진행";
                case TrasferStatus.Failed:
                    return "실패";
                case TrasferStatus.Completed:
                    return "완료";
                case TrasferStatus.Cancel:
                    return "취소";
            }

            // A value outside the five named cases, such as an integer cast to the enum, also
            // yields null.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw Error.NotSupported();
        }
    }
}
