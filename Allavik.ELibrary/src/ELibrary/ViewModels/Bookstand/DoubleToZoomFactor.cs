/*
 * Converts between a zoom percentage and a scale value. Below 100 the mapping is linear, dividing
 * by 50, so 50 gives 1. From 100 up it is log10, so 100 gives 2 and 6400 gives about 3.81. The two
 * pieces meet at 2. ConvertBack inverts them around 2 and clamps the result to 10 through 6400,
 * but Convert does not clamp.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Allavik.ELibrary.Models.Service;
using Allavik.Pattern.Mvvm;
using Allavik.Pattern.Mvvm.ApplicationServices;

namespace Allavik.ELibrary.ViewModels.Bookstand
{
    /// <summary>
    /// 배율 값 증가에 따른 배율을 계산하는 컨버터입니다.
    /// </summary>
    /// <remarks>
    /// <para>최소 10, 최고 6400 의 배율을 가질 수 있습니다. 단 배율값이 100 미만일때는 값을 뻥튀기 합니다.</para>
    /// </remarks>
    public class DoubleToZoomFactor : IValueConverter
    {
        const int minZoomValue = 10;
        const int middleValue = 100;
        const int maxZoomValue = 6400;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double ret = System.Convert.ToDouble(value);

            // Example: 10 gives 0.2 and 75 gives 1.5.
            if (ret < middleValue) return ret / 50;
            else return Math.Log10(ret);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double ret = System.Convert.ToDouble(value);
            double converted;
            int convertValue;
            if (ret < 2)
            {
                converted = (ret) * 50;
                convertValue = System.Convert.ToInt32(converted);
                // Example: 0.1 times 50 is 5, which is raised to 10. 1.5 gives 75.
                if (convertValue < minZoomValue) convertValue = minZoomValue;
                return convertValue;
            }
            else
            {
                converted = Math.Pow(10, ret);
                convertValue = System.Convert.ToInt32(converted);
                // Example: 3 gives 1000. 4 gives 10000, which is capped at 6400.
                if (convertValue > maxZoomValue) convertValue = maxZoomValue;
                return convertValue;
            }
        }
    }
}
