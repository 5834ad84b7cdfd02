using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using Xunit;

// The layers share one settings singleton, the tz database and Console.Error.
[assembly: Xunit.v3.Parallelization(Mode = Xunit.Sdk.ParallelMode.None)]

namespace BrasaVel.Tests
{
 static class Helpers
 {
  public static readonly DateTime January = new DateTime(2026, 1, 15, 12, 0, 0, DateTimeKind.Utc);

  public static string NewRoot()
  {
   string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
   Directory.CreateDirectory(root);
   return root;
  }

  public static LayerTimezones NewLayer(string root)
  {
   LayerTimezones layer = new LayerTimezones(root);
   layer.ConfigureTheme(EarthTheme.TimeZones);
   return layer;
  }

  /// <summary>
  /// Prepares the layer and returns a copy of the cached picture.
  /// </summary>
  public static Bitmap Prepare(LayerTimezones layer, string root, int width, int height, DateTime time)
  {
   layer.PrepareToRender(width, height, time, false, new ExclusiveRectangleList());
   using (Bitmap image = new Bitmap(Path.Combine(root, "LayerTimezonesImage.png")))
   {
    return new Bitmap(image);
   }
  }

  /// <summary>
  /// libgdiplus keeps pixels premultiplied by alpha, so a translucent colour comes back a unit off.
  /// </summary>
  public static void AssertColor(Color expected, Color actual)
  {
   Assert.InRange(actual.A, expected.A - 2, expected.A + 2);
   Assert.InRange(actual.R, expected.R - 3, expected.R + 3);
   Assert.InRange(actual.G, expected.G - 3, expected.G + 3);
   Assert.InRange(actual.B, expected.B - 3, expected.B + 3);
  }

  /// <summary>
  /// Puts a 1x1 picture in the cache and tells whether PrepareToRender draws it again.
  /// </summary>
  public static bool Redraws(LayerTimezones layer, string root, int width, int height, DateTime time)
  {
   using (Bitmap marker = new Bitmap(1, 1))
   {
    marker.Save(Path.Combine(root, "LayerTimezonesImage.png"), ImageFormat.Png);
   }
   using (Bitmap image = Prepare(layer, root, width, height, time))
   {
    return image.Width == width;
   }
  }
 }
}
