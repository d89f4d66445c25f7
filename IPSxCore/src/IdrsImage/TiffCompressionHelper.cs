/*
 * Converts text to a TiffCompression: a number up to 7 is cast directly, anything else goes
 * through Enum.TryParse, and a failed parse yields the enum's default value.
 */
using IdrsRect;
using System;
using System.Windows;
using IDRSNET;

namespace IdrsImage
{
  public static class TiffCompressionHelper
  {
    public static TiffCompression Parse(string value)
    {
      uint number;
      if (uint.TryParse(value, out number) && number <= 7)
        return (TiffCompression)number;
      TiffCompression compression;
      Enum.TryParse(value, out compression);
      return compression;
    }
  }
}
