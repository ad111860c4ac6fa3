namespace Allavik.ELibrary
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// 문자열이나 <see cref="Uri"/>를 <see cref="MediaSource"/>로 변환합니다. (XAML 특성 값용)
    /// </summary>
    public class MediaSourceConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || sourceType == typeof(Uri) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            if (text != null)
            {
                return new MediaSource(new Uri(text, UriKind.RelativeOrAbsolute));
            }

            var uri = value as Uri;
            if (uri != null)
            {
                return new MediaSource(uri);
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}
