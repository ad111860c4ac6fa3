using System;
using System.Windows.Data;

namespace Allavik.ELibrary.Views.Bookshelf {
    /// <summary>
    /// MediaElement에서 시간 포맷을 HH:MM 으로 표시하기 위한 컨버터
    /// </summary>
    public class MediaTimeFormatter : IValueConverter {
        /// <summary>
        /// 시간을 HH:MM 형식으로 포맷한다.
        /// </summary>
        /// <param name="value">포맷할 값(parameter:TimeSpan)</param>
        /// <param name="targetType">타겟 타입</param>
        /// <param name="parameter">파라미터</param>
        /// <param name="culture">cultureInfo</param>
        /// <returns>포맷된 값</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Anything other than a TimeSpan, including null, yields null so the binding shows
            // nothing.
            if (!(value is TimeSpan)) return null;
            TimeSpan ts = (TimeSpan)value;

            // TimeSpan custom formats drop the sign, so it is prefixed here: -0:02:05 becomes
            // "-02:05".
            string negativeSign = ts.Ticks < 0 ? "-" : string.Empty;
            // Hours are added from one hour on, so exactly 1:00:00 shows as "01:00:00" and
            // 0:59:59 as "59:59".
            string timeFmt = (Math.Abs(ts.Ticks) >= TimeSpan.FromHours(1).Ticks) ? @"hh\:mm\:ss" : @"mm\:ss";

            return string.Format("{0}{1:" + timeFmt + "}", negativeSign, ts);
        }
        /// <summary>
        /// [미사용]
        /// 포맷된 시간을 TimeSpan value형식으로 반환한다.
        /// </summary>
        /// <param name="value">포맷된 시간</param>
        /// <param name="targetType">타겟타입</param>
        /// <param name="parameter">파라미터</param>
        /// <param name="culture">cultureInfo</param>
        /// <returns>TimeSpan value 형식의 반환값</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw Error.NotSupported();
        }
    }
}
