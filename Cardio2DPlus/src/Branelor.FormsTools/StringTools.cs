using System;
using System.Drawing;
using System.Windows.Forms;

namespace Branelor.FormsTools
{
  /// <summary>Fits texts into controls.</summary>
  public static class StringTools
  {
    /// <summary>
    /// The path as it is when it fits width pixels in font; otherwise the folders after the root
    /// are replaced by "..." one after the other, e.g. "C:\...\data\rec.c2d", until it fits, and
    /// at last "...\rec.c2d" is given.
    /// </summary>
    public static string PathShorten(string path, int width, Font font)
    {
      if (TextRenderer.MeasureText(path, font).Width <= width)
        return path;
      char separator = path.IndexOf('\\') >= 0 ? '\\' : '/';
      string[] parts = path.Split(separator);
      for (int i = 1; i < parts.Length - 1; i++) {
        string shortened = parts[0] + separator + "..." + separator + string.Join(separator.ToString(), parts, i + 1, parts.Length - i - 1);
        if (TextRenderer.MeasureText(shortened, font).Width <= width)
          return shortened;
      }
      return "..." + separator + parts[parts.Length - 1];
    }
  }
}
