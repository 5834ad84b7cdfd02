using System;
using System.Drawing;

namespace BrasaVel
{
 public static class Utils
 {
  public static void Log(string message)
  {
   Console.Error.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {message}");
  }

  /// <summary>
  /// The map wraps horizontally: a line that crosses the right or left edge is drawn again shifted
  /// by width to the other side.
  /// </summary>
  public static void DrawLineHorizontalWrap(Pen pen, int x1, int y1, int x2, int y2, Graphics graphics, int width)
  {
   graphics.DrawLine(pen, x1, y1, x2, y2);
   if (Math.Max(x1, x2) >= width)
   {
    graphics.DrawLine(pen, x1 - width, y1, x2 - width, y2);
   }
   if (Math.Min(x1, x2) < 0)
   {
    graphics.DrawLine(pen, x1 + width, y1, x2 + width, y2);
   }
  }

  /// <summary>
  /// Draws the text in rect, and again shifted by width to the other side where rect crosses the
  /// right or left edge.
  /// </summary>
  public static void DrawStringHorizontalWrap(string text, Font font, Brush brush, RectangleF rect, StringFormat format, Graphics graphics, int width)
  {
   graphics.DrawString(text, font, brush, rect, format);
   if (rect.Right > width)
   {
    graphics.DrawString(text, font, brush, new RectangleF(rect.X - width, rect.Y, rect.Width, rect.Height), format);
   }
   if (rect.Left < 0)
   {
    graphics.DrawString(text, font, brush, new RectangleF(rect.X + width, rect.Y, rect.Width, rect.Height), format);
   }
  }
 }
}
