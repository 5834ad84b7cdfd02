/*
 * Tests the time-zone layer against the tz database: areas coloured by their current UTC offset,
 * the saved next cutover, and a logged warning for an offset with no colour. It also covers
 * rendering of the picture and hour labels, the cache that skips redraws, theme switching and the
 * dateline on a first prepare. Each test works in its own temporary folder, which holds the cached
 * picture.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;

using Xunit;

namespace BrasaVel.Tests
{
 public class LayerTimezonesTests
 {
  // Centres of tzcm.png's areas at 720 x 360, two pixels a degree.
  static readonly Point NewYork = new Point(202, 106);
  static readonly Point Kolkata = new Point(510, 144);
  static readonly Point StJohns = new Point(248, 81);

  [Fact]
  public void DrawColoursCountriesByTheirCurrentOffset()
  {
   string root = Helpers.NewRoot();
   LayerTimezones layer = Helpers.NewLayer(root);
   using (Bitmap image = Helpers.Prepare(layer, root, 720, 360, Helpers.January))
   {
    Helpers.AssertColor(Color.FromArgb(90, Color.Orange), image.GetPixel(NewYork.X, NewYork.Y));
    Helpers.AssertColor(Color.FromArgb(90, Color.Green), image.GetPixel(Kolkata.X, Kolkata.Y));
   }

   // St John's moves from -3:30 to -2:30 on 2026-03-08 05:30 UTC, before New York at 07:00.
   StringBuilder xml = new StringBuilder();
   // Fragment conformance is needed because Save writes several sibling elements with no single
   // root.
   using (XmlWriter writer = XmlWriter.Create(xml, new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment }))
   {
    layer.Save(writer);
   }
   // The next cutover is saved as the DateTime ticks of its UTC time.
   Assert.Contains($"<NextCutover>{new DateTime(2026, 3, 8, 5, 30, 0).Ticks}</NextCutover>", xml.ToString());

   StringWriter log = new StringWriter();
   TextWriter error = Console.Error;
   // Console.Error is swapped for a string writer to capture the logged warning, and the finally
   // block restores it for later tests.
   Console.SetError(log);
   try
   {
    using (Bitmap image = Helpers.Prepare(layer, root, 720, 360, new DateTime(2026, 7, 15, 12, 0, 0, DateTimeKind.Utc)))
    {
     // In July, New York's area is expected in purple, not January's orange, because its offset
     // has changed.
     Helpers.AssertColor(Color.FromArgb(90, Color.Purple), image.GetPixel(NewYork.X, NewYork.Y));
     // -2:30 is not in the table: the area keeps the (here empty) stripe picture.
     Assert.Equal(0, image.GetPixel(StJohns.X, StJohns.Y).A);
    }
   }
   finally
   {
    Console.SetError(error);
   }
   Assert.Contains("Missing zone: -2.5, America/St_Johns", log.ToString());
  }

  [Fact]
  public void RenderDrawsThePictureAndTheHours()
  {
   string root = Helpers.NewRoot();
   LayerTimezones layer = Helpers.NewLayer(root);
   layer.PrepareToRender(720, 360, Helpers.January, false, new ExclusiveRectangleList());
   // The target is twice the prepared size; the transparent pixel at (1000, 600) shows the picture
   // is drawn at its prepared size, not stretched.
   using (Bitmap target = new Bitmap(1440, 720))
   {
    using (Graphics graphics = Graphics.FromImage(target))
    {
     layer.Render(target, graphics, new ExclusiveRectangleList());
    }

    Helpers.AssertColor(Color.FromArgb(90, Color.Orange), target.GetPixel(NewYork.X, NewYork.Y));
    Assert.Equal(0, target.GetPixel(1000, 600).A);

    // Counts pixels exactly in the text colour in a band near the top; more than 100 is taken as
    // hour labels drawn.
    int textPixels = 0;
    for (int x = 0; x < 720; x++)
    {
     for (int y = 5; y < 30; y++)
     {
      if (target.GetPixel(x, y).ToArgb() == layer.TextColor.ToArgb())
      {
       textPixels++;
      }
     }
    }
    Assert.True(textPixels > 100, $"{textPixels} pixels of the text colour");
   }
  }

  [Fact]
  public void RedrawsOnlyWhenSomethingChanged()
  {
   string root = Helpers.NewRoot();
   LayerTimezones layer = Helpers.NewLayer(root);
   layer.PrepareToRender(720, 360, Helpers.January, false, new ExclusiveRectangleList());
   DateTime later = Helpers.January.AddHours(1);

   // Redraws swaps in a 1x1 marker. An hour later at the same size the marker stays, while a
   // colour change, a new size and reaching the saved cutover each redraw.
   Assert.False(Helpers.Redraws(layer, root, 720, 360, later));
   layer.Stripe1Color = Color.Blue;
   Assert.True(Helpers.Redraws(layer, root, 720, 360, later));
   Assert.True(Helpers.Redraws(layer, root, 360, 180, later));
   Assert.True(Helpers.Redraws(layer, root, 360, 180, new DateTime(2026, 3, 8, 5, 30, 0, DateTimeKind.Utc)));
   // With the cached file deleted, a prepare writes it again even though nothing else changed.
   File.Delete(Path.Combine(root, "LayerTimezonesImage.png"));
   layer.PrepareToRender(360, 180, later, false, new ExclusiveRectangleList());
   Assert.True(File.Exists(Path.Combine(root, "LayerTimezonesImage.png")));
  }

  [Fact]
  public void ThemeEnablesTheLayerOnlyForTimeZones()
  {
   LayerTimezones layer = Helpers.NewLayer(Helpers.NewRoot());
   Assert.True(layer.Enabled);
   layer.ConfigureTheme(EarthTheme.Natural);
   Assert.False(layer.Enabled);
  }

  [Fact]
  public void FirstDrawShowsTheDateline()
  {
   string root = Helpers.NewRoot();
   // No theme is configured here, and country zones are off, so country colouring is left out of
   // the picture.
   LayerTimezones layer = new LayerTimezones(root);
   layer.DrawCountryZones = false;
   using (Bitmap image = Helpers.Prepare(layer, root, 720, 360, Helpers.January))
   {
    // From 170.05 E 52.7 N to 180 47.8 N; the stripe line at x = 705 is left out.
    int hits = 0;
    for (float lon = 170.05F; lon < 180; lon += 0.5F)
    {
     // The picture uses two pixels a degree, with 0° at x = 361 and the equator at y = 180; at
     // 170.05 E, 52.69 N this gives x = 701 and y = 180 - 105 = 75.
     int x = 361 + (int)(lon * 2);
     int y = 180 - (int)((52.6863F + (lon - 170.05F) / 9.95F * (47.8353F - 52.6863F)) * 2);
     // Pixels within one of x = 705 are skipped, and x is wrapped by the 720 width.
     if (Math.Abs(x - 705) > 1 && image.GetPixel(x % 720, y).A > 0)
     {
      hits++;
     }
    }
    // Twenty samples run from 170.05 to 179.55 in half-degree steps; more than eight must be
    // drawn.
    Assert.True(hits > 8, $"{hits} dateline pixels");

    // 169.25 W, from 67.7 N to 65 N: x = 361 + 381 - 720.
    Assert.Contains(new[] { 46, 47, 48, 49 }, y => image.GetPixel(22, y).A > 0);
   }
  }
 }
}
