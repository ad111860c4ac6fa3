using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Data;
using System.Windows.Media;

namespace Allavik.Windows.Data
{
  /// <summary>
  /// Returns whether the value's nullness matches the parameter. With a parameter of true, or when
  /// unboxing yields no bool, a null value gives true. With false, a non-null value gives true.
  /// </summary>
  public class IsNull : IValueConverter
  {
    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      bool expectNull = Unboxing<bool?>.UnboxAs(parameter) ?? true;
      return value == null == expectNull;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // One-way converter: converting back always throws.
      throw Error.NotSupported();
    }
    #endregion
  }

  public class ColorToInt32 : IValueConverter
  {
    #region Public Methods and Operators

    /// <summary>
    /// Packs the channels through the overlapping fields of Bytes. On a little-endian machine A is
    /// the lowest byte, so A=0xFF, R=0x10, G=0x20, B=0x30 gives 0x302010FF.
    /// </summary>
    public static int Convert(Color value)
    {
      var b = new Bytes { A = value.A, R = value.R, G = value.G, B = value.B };
      return b.Value;
    }

    /// <summary>
    /// Exact inverse of Convert, so an int produced there comes back as the same colour.
    /// </summary>
    public static Color ConvertBack(int value)
    {
      var b = new Bytes { Value = value };
      return Color.FromArgb(b.A, b.R, b.G, b.B);
    }

    #endregion

    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (!(value is Color) || targetType != typeof(int)) {
        return null;
      }

      return Convert((Color)value);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (!(value is int) || targetType != typeof(Color)) {
        return null;
      }

      return ConvertBack((int)value);
    }

    #endregion

    #region <Methods>

    /// <summary>
    /// All four bytes share storage with Value, so writing one side defines the other without any
    /// shifting.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    private struct Bytes
    {
      [FieldOffset(0)]
      public int Value;

      [FieldOffset(0)]
      public byte A;

      [FieldOffset(1)]
      public byte R;

      [FieldOffset(2)]
      public byte G;

      [FieldOffset(3)]
      public byte B;
    }
    #endregion
  }
}
