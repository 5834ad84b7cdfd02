/*
 * Renders a time-zone overlay for a world map and caches it as a PNG under the settings folder.
 * PrepareToRender decides whether the cached image is stale and, if so, rebuilds it. To do that it
 * reads zone ids and key colors from an XML file, asks the zone database for each zone's current
 * UTC offset, and recolors a key-color bitmap to paint country areas. International stripes, the
 * dateline and legend boxes go on a separate layer, and the two layers are merged pixel by pixel.
 * Render only scales the saved PNG onto the target and writes hour labels, so text settings take
 * effect without a rebuild.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Xml;

using PublicDomain.ZoneInfo;

namespace BrasaVel
{
 /// <summary>
 /// Instance state is the colors, transparencies and switches below plus _nextCutover; the static
 /// tables Zones, IdlLon and IdlLat are shared read-only input to PrepareToRender.
 /// </summary>
 public class LayerTimezones : LayerBase
 {
  const string CurrentImageName = "LayerTimezonesImage.png";

  /// <summary>
  /// Both files are looked up next to the entry assembly, not under the settings root, so they ship
  /// with the program rather than with user settings.
  /// </summary>
  const string TimezoneColorMap = "tzcm.png";
  const string TimezoneXml = "tzcm.xml";

  const string MapElementZone = "Zone";
  const string MapAttributeId = "id";
  const string MapAttributeColor = "color";

  /// <summary>
  /// Pixel margin and height shared by the legend boxes drawn in PrepareToRender and the label
  /// rectangles in Render, which keeps each label inside its box.
  /// </summary>
  const float LegendXMargin = 5;
  const float LegendYSize = 25;

  LayerSettingsTimezones _settingsControl;

  string _currentImagePath;

  string _timezoneColorMapPath;
  string _timezoneXmlPath;

  /// <summary>
  /// Set by setters whose values shape the cached image. TextColor and ShowMinutes are used only in
  /// Render, so their setters leave this flag alone.
  /// </summary>
  bool _settingsDirty;

  /// <summary>
  /// ConfigureTheme assigns defaults through the setters, which raise the dirty flag, so the flag
  /// is cleared afterwards. The first PrepareToRender still rebuilds unless LoadElement restored
  /// _nextCutover, because the field starts at DateTime.MinValue.
  /// </summary>
  public LayerTimezones(string settingsRoot) : base(4, "Time Zones", "LayerTimezones", settingsRoot)
  {
   string asmPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
   _timezoneColorMapPath = Path.Combine(asmPath, TimezoneColorMap);
   _timezoneXmlPath = Path.Combine(asmPath, TimezoneXml);

   _currentImagePath = Path.Combine(settingsRoot, CurrentImageName);

   ConfigureTheme(EarthTheme.Natural);
   _settingsDirty = false;
  }

  bool _drawLines;
  const string ElementDrawLines = "DrawLines";
  public bool DrawLines
  {
   get
   {
    return _drawLines;
   }
   set
   {
    // Only a real change marks the image stale; assigning the same value again does not force a
    // rebuild.
    if (_drawLines != value) { _settingsDirty = true; }
    _drawLines = value;
   }
  }

  bool _showMinutes;
  const string ElementShowMinutes = "ShowMinutes";
  public bool ShowMinutes
  {
   get
   {
    return _showMinutes;
   }
   set
   {
    _showMinutes = value;
   }
  }

  Color _textColor;
  const string ElementTextColor = "TextColor";
  public Color TextColor
  {
   get
   {
    return _textColor;
   }
   set
   {
    _textColor = value;
   }
  }

  Color _stripe1Color;
  const string ElementStripe1Color = "Stripe1Color";

  public Color Stripe1Color
  {
   get
   {
    return _stripe1Color;
   }
   set
   {
    if (_stripe1Color != value) { _settingsDirty = true; }
    _stripe1Color = value;

   }
  }

  Color _stripe2Color;
  const string ElementStripe2Color = "Stripe2Color";

  public Color Stripe2Color
  {
   get
   {
    return _stripe2Color;
   }
   set
   {
    if (_stripe2Color != value) { _settingsDirty = true; }
    _stripe2Color = value;
   }
  }

  Color _stripe3Color;
  const string ElementStripe3Color = "Stripe3Color";

  public Color Stripe3Color
  {
   get
   {
    return _stripe3Color;
   }
   set
   {
    if (_stripe3Color != value) { _settingsDirty = true; }
    _stripe3Color = value;
   }
  }

  Color _stripe4Color;
  const string ElementStripe4Color = "Stripe4Color";

  public Color Stripe4Color
  {
   get
   {
    return _stripe4Color;
   }
   set
   {
    if (_stripe4Color != value) { _settingsDirty = true; }
    _stripe4Color = value;
   }
  }

  Color _stripeSpecialColor;
  const string ElementStripeSpecialColor = "StripeSpecialColor";

  public Color StripeSpecialColor
  {
   get
   {
    return _stripeSpecialColor;
   }
   set
   {
    if (_stripeSpecialColor != value) { _settingsDirty = true; }
    _stripeSpecialColor = value;
   }
  }

  Color _mainColor;
  const string ElementMainColor = "MainColor";

  public Color MainColor
  {
   get
   {
    return _mainColor;
   }
   set
   {
    if (_mainColor != value) { _settingsDirty = true; }
    _mainColor = value;
   }
  }

  /// <summary>
  /// Treated as 0..100. PrepareToRender turns it into an alpha, and a value outside that range
  /// gives an alpha outside 0..255, which Color.FromArgb rejects.
  /// </summary>
  int _internationalTransparencyPercent;
  const string ElementInternationalTransparencyPercent = "InternationalTransparencyPercent";

  public int InternationalTransparencyPercent
  {
   get
   {
    return _internationalTransparencyPercent;
   }
   set
   {
    if (_internationalTransparencyPercent != value) { _settingsDirty = true; }
    _internationalTransparencyPercent = value;
   }
  }

  int _countryTransparencyPercent;
  const string ElementCountryTransparencyPercent = "CountryTransparencyPercent";
  public int CountryTransparencyPercent
  {
   get { return _countryTransparencyPercent; }
   set
   {
    if (_countryTransparencyPercent != value) { _settingsDirty = true; }
    _countryTransparencyPercent = value;
   }
  }

  bool _drawInternationalZones;
  const string ElementDrawInternationalZones = "DrawInternationalZones";
  public bool DrawInternationalZones
  {
   get
   {
    return _drawInternationalZones;
   }
   set
   {
    if (_drawInternationalZones != value) { _settingsDirty = true; }
    _drawInternationalZones = value;
   }
  }

  bool _drawCountryZones;
  const string ElementDrawCountryZones = "DrawCountryZones";
  public bool DrawCountryZones
  {
   get
   {
    return _drawCountryZones;
   }
   set
   {
    if (_drawCountryZones != value) { _settingsDirty = true; }
    _drawCountryZones = value;
   }
  }

  /// <summary>
  /// UTC offsets in hours that get a stripe color; a zone whose offset is not listed is logged and
  /// left uncolored. Every whole hour from -11 to 12 must stay here, because the stripe loop looks
  /// each of them up.
  /// </summary>
  static float[] Zones = { -11, -10, -9.5F, -9, -8, -7, -6, -5, -4.5F, -4, -3.5F, -3, -2, -1, 0, 1, 2, 3, 3.5F, 4, 4.5F, 5, 5.5F, 5.75F, 6, 6.5F, 7, 8, 8.75F, 9, 9.5F, 10, 10.5F, 11, 11.5F, 12, 13, 13.75F, 14 };
  /// <summary>
  /// Dateline points in degrees, longitude here and latitude in IdlLat, joined in order as one
  /// polyline. Both arrays must keep the same length, since the loop bounds come from IdlLat.
  /// </summary>
  static float[] IdlLon = { 180, 180, -169.25F, -169.25F, 170.05F, 180, 180, -159.65F, -159.65F, -161.85F, -161.85F, -155.95F, -150.65F, -150.65F, -156.05F, -156.05F, -178.05F, -172.75F, -172.75F, 180, 180 }; // 21
  static float[] IdlLat = { 90, 75, 67.7356F, 65.0189F, 52.6863F, 47.8353F, -0.9F, -0.9F, 2.9F, 2.9F, 5, 5, -7.8F, -10, -10, -7.8F, -7.8F, -15, -45, -51.1815F, -90 }; // 21

  /// <summary>
  /// Earliest moment within the coming year at which a mapped zone's offset changes; reaching it
  /// forces a rebuild. It is saved as ticks so a restart can reuse the cached PNG.
  /// </summary>
  DateTime _nextCutover;
  const string ElementNextCutover = "NextCutover";

  /// <summary>
  /// An absent registry value leaves the matching setting unchanged. ColorZones holds a Win32 color
  /// and is converted through ColorTranslator.FromWin32.
  /// </summary>
  public override void LoadDesktateSettings(Microsoft.Win32.RegistryKey desktateKey)
  {
   object val;
   val = desktateKey.GetValue("DrawZones");
   if (val != null)
   {
    Enabled = (int)val != 0;
   }

   val = desktateKey.GetValue("ColorZones");
   if (val != null)
   {
    MainColor = ColorTranslator.FromWin32((int)val);
   }
  }

  /// <summary>
  /// Resets every setting, and enables the layer only for the TimeZones theme. The setters mark the
  /// image dirty wherever a value actually changes.
  /// </summary>
  public override void ConfigureTheme(EarthTheme theme)
  {
   Enabled = theme == EarthTheme.TimeZones;
   Stripe1Color = Color.Yellow;
   Stripe2Color = Color.Red;
   Stripe3Color = Color.Orange;
   Stripe4Color = Color.Purple;
   StripeSpecialColor = Color.Green;
   MainColor = Color.Teal;
   InternationalTransparencyPercent = 85;
   CountryTransparencyPercent = 65;
   DrawInternationalZones = false;
   DrawCountryZones = true;
   DrawLines = true;
   TextColor = Color.White;
   ShowMinutes = false;
  }

  public override void PrepareToRender(int width, int height, DateTime dateTime, bool forceUpdate, ExclusiveRectangleList exclusiveRectangleList)
  {
   // The non-short-circuit | evaluates every test. Any one of them triggers a rebuild: changed
   // settings, a forced update, a new size, a passed offset change or a deleted cache file.
   if (_settingsDirty | forceUpdate | width != Width | height != Height | dateTime >= _nextCutover | !File.Exists(_currentImagePath))
   {
    // Transparency becomes alpha. For example, 85% gives 255 - (int)216.75 = 39 and 65% gives 255
    // - (int)165.75 = 90.
    int internationalAlpha = 255 - (int)(255.0F * ((float)_internationalTransparencyPercent / 100));
    int countryAlpha = 255 - (int)(255.0F * ((float)_countryTransparencyPercent / 100));

    Dictionary<float, Color> zoneColors = new Dictionary<float, Color>(Zones.Length);
    {
     // Whole-hour offsets take these four colors in turn. Tracing Zones: -11 stripe1, -10 stripe2,
     // -9.5 special, -9 stripe3, -8 stripe4, -7 stripe1 again.
     Color[] baseColors = new Color[] { _stripe1Color, _stripe2Color, _stripe3Color, _stripe4Color };

     int i = 0;
     for (int ix = 0; ix < Zones.Length; ix++)
     {
      // An offset that rounding changes is fractional, such as 5.75, and always gets the special
      // color without advancing the cycle.
      if (Math.Round(Zones[ix]) != Zones[ix])
      {
       zoneColors.Add(Zones[ix], _stripeSpecialColor);
      }
      else
      {
       zoneColors.Add(Zones[ix], baseColors[i]);
       i++;

       if (i >= baseColors.Length)
       {
        i = 0;
       }
      }
     }
    }
    // The search window starts one year ahead and shrinks to the earliest cutover found, so the
    // image is rebuilt at most a year after it was made.
    DateTime plus1Year = dateTime.AddYears(1);
    _nextCutover = plus1Year;
    Dictionary<string, Color> sourceMap = GetSourceMap();
    // Maps a key color in the color map image to the display color for its current offset. Add
    // throws if two matched zone ids share one key color.
    Dictionary<Color, Color> matchedColors = new Dictionary<Color, Color>(sourceMap.Count);

    // The database must be loaded before Database is queried below.
    UserSettings.Settings.LoadTimezoneDatabase();
    foreach (string zone in Database.GetZoneNames())
    {
     if (sourceMap.ContainsKey(zone))
     {
      Zone item = Database.GetZone(zone);
      TimeSpan span = item.GetUtcOffset(dateTime);
      float numHrs = (float)span.TotalHours;
      // Exact float match: a 5 h 45 min offset gives TotalHours 5.75, which equals the Zones entry
      // exactly.
      if (zoneColors.ContainsKey(numHrs))
      {
       Color mapColor = Color.FromArgb(countryAlpha, zoneColors[numHrs]);
       matchedColors.Add(sourceMap[zone], mapColor);
      }
      else
      {
       Utils.Log($"Missing zone: {numHrs}, {zone}");
      }

      // Only zones present in the XML map contribute cutovers.
      var cutovers = item.GetCutoverWindows(dateTime, plus1Year);
      foreach (DateTime cutover in cutovers)
      {
       if (cutover < _nextCutover)
       {
        _nextCutover = cutover;
       }
      }
     }
    }

    using (Bitmap image = new Bitmap(width, height, PixelFormat.Format32bppArgb))
    {
     using (Bitmap keyMask = new Bitmap(width, height, PixelFormat.Format32bppArgb))
     {
      using (Bitmap stripeMask = new Bitmap(width, height, PixelFormat.Format32bppArgb))
      {
       using (Image colorMap = Image.FromFile(_timezoneColorMapPath))
       {
        using (Graphics maskGraphics = Graphics.FromImage(keyMask))
        {
         // SourceCopy and nearest-neighbor scaling keep every pixel an exact key color; blended
         // edge pixels would match no entry in matchedColors.
         maskGraphics.CompositingMode = CompositingMode.SourceCopy;
         maskGraphics.CompositingQuality = CompositingQuality.HighQuality;
         maskGraphics.InterpolationMode = InterpolationMode.NearestNeighbor;
         maskGraphics.SmoothingMode = SmoothingMode.HighQuality;
         maskGraphics.DrawImage(colorMap, 0, 0, width, height);
        }
       }

       // Second layer holding stripes, lines and legend boxes; it shows wherever no country color
       // replaces it.
       using (Graphics stripeGraphics = Graphics.FromImage(stripeMask))
       {
        stripeGraphics.CompositingMode = CompositingMode.SourceOver;
        stripeGraphics.CompositingQuality = CompositingQuality.HighQuality;
        stripeGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
        stripeGraphics.SmoothingMode = SmoothingMode.HighQuality;
        stripeGraphics.FillRectangle(Brushes.Transparent, 0, 0, width, height);

        if (_drawLines)
        {
         // The dateline is scaled to width and height, the size being drawn; Width and Height
         // still hold the previous frame's size here.
         float yMultiplier = (float)height / 180;
         float xMultiplier = (float)width / 360;

         int halfHeight = height / 2;
         int halfWidth = width / 2;

         using (Pen zonePen = new Pen(_mainColor, 2))
         {
          zonePen.DashStyle = DashStyle.Dash;
          for (int ix = 0; ix < IdlLat.Length - 1; ix++)
          {
           float lon1 = IdlLon[ix];
           float lon2 = IdlLon[ix + 1];

           // Western longitudes are moved into 180..360 so the dateline stays in one continuous
           // band. For example, -169.25 becomes 190.75, which at width 3600 maps to x = 1801 +
           // 1907 = 3708. DrawLineHorizontalWrap is then handed that position beyond the right
           // edge along with width.
           if (lon1 < 0)
           {
            lon1 = 360 + lon1;
           }

           if (lon2 < 0)
           {
            lon2 = 360 + lon2;
           }

           int x1 = halfWidth + 1 + (int)(lon1 * xMultiplier);
           // Latitude 90 maps to the top: with height 1800, yMultiplier is 10 and halfHeight 900,
           // so y = 900 - 900 = 0, and -90 gives 1800.
           int y1 = halfHeight - (int)(IdlLat[ix] * yMultiplier);
           int x2 = halfWidth + 1 + (int)(lon2 * xMultiplier);
           int y2 = halfHeight - (int)(IdlLat[ix + 1] * yMultiplier);

           Utils.DrawLineHorizontalWrap(zonePen, x1, y1, x2, y2, stripeGraphics, width);
          }
         }
        }

        // Stripes are centered on whole-hour boundaries starting at x = 0 (longitude -180). For
        // width 2400, zoneWidth is 100 and stripe k spans -50 + 100k; the 25 stripes for -12..12
        // therefore reach half a stripe past each edge.
        float zoneWidth = keyMask.Width / 24.0F;
        float x = -(zoneWidth / 2);
        for (float zoneOffset = -12; zoneOffset < 13; zoneOffset += 1)
        {
         Color zoneColor;
         // Zones has no -12 entry, so the left-edge half stripe reuses the +12 color. It then
         // matches the right-edge half, forming one stripe across the wrap.
         if (zoneOffset == -12)
         {
          zoneColor = zoneColors[12];
         }
         else
         {
          zoneColor = zoneColors[zoneOffset];
         }

         using (SolidBrush zoneBrush = new SolidBrush(Color.FromArgb(internationalAlpha, zoneColor)))
         {
          // International fills use the alpha from InternationalTransparencyPercent, while legend
          // boxes below are opaque.
          if (_drawInternationalZones)
          {
           stripeGraphics.FillRectangle(zoneBrush, x, 0, zoneWidth, keyMask.Height);
          }
         }

         // A thin solid line marks each stripe's left edge.
         if (_drawLines)
         {
          using (Pen zonePen = new Pen(_mainColor))
          {
           stripeGraphics.DrawLine(zonePen, x, 0, x, keyMask.Height);
          }
         }

         // Legend boxes sit in the top margin of each stripe, and Render later writes the matching
         // hour label over them.
         if (_drawCountryZones | _drawInternationalZones)
         {
          RectangleF legendRect = new RectangleF(x + LegendXMargin, LegendXMargin, zoneWidth - (LegendXMargin * 2), LegendYSize);

          using (SolidBrush zoneBrush = new SolidBrush(zoneColor))
          {
           stripeGraphics.FillRectangle(zoneBrush, legendRect);
          }
         }

         x += zoneWidth;
        }
       }

       // Merge: a pixel whose key color maps to a zone takes the country color, which replaces the
       // stripe layer there, including lines and legend boxes; otherwise it copies the stripe
       // layer.
       for (int ix = 0; ix < width; ix++)
       {
        for (int iy = 0; iy < height; iy++)
        {
         Color keyColor = keyMask.GetPixel(ix, iy);

         if (matchedColors.ContainsKey(keyColor) && _drawCountryZones)
         {
          image.SetPixel(ix, iy, matchedColors[keyColor]);
         }
         else
         {
          image.SetPixel(ix, iy, stripeMask.GetPixel(ix, iy));
         }
        }
       }
      }
     }

     // Overwrites the previous cache file, which Render reads back.
     image.Save(_currentImagePath, ImageFormat.Png);
    }
   }

   // Cleared whether or not a rebuild happened, because the cached file now reflects the current
   // settings.
   base.PrepareToRender(width, height, dateTime, forceUpdate, exclusiveRectangleList);
   _settingsDirty = false;
  }

  #region Settings

  /// <summary>
  /// Colors are written as ARGB integers and the cutover as ticks. LoadElement reads each element
  /// back by the same names.
  /// </summary>
  public override void Save(XmlWriter writer)
  {
   writer.WriteStartElement(ElementStripe1Color);
   writer.WriteValue(_stripe1Color.ToArgb());
   writer.WriteEndElement();

   writer.WriteStartElement(ElementStripe2Color);
   writer.WriteValue(_stripe2Color.ToArgb());
   writer.WriteEndElement();

   writer.WriteStartElement(ElementStripe3Color);
   writer.WriteValue(_stripe3Color.ToArgb());
   writer.WriteEndElement();

   writer.WriteStartElement(ElementStripe4Color);
   writer.WriteValue(_stripe4Color.ToArgb());
   writer.WriteEndElement();

   writer.WriteStartElement(ElementStripeSpecialColor);
   writer.WriteValue(_stripeSpecialColor.ToArgb());
   writer.WriteEndElement();

   writer.WriteStartElement(ElementMainColor);
   writer.WriteValue(_mainColor.ToArgb());
   writer.WriteEndElement();

   writer.WriteStartElement(ElementTextColor);
   writer.WriteValue(_textColor.ToArgb());
   writer.WriteEndElement();

   writer.WriteStartElement(ElementDrawLines);
   writer.WriteValue(_drawLines);
   writer.WriteEndElement();

   writer.WriteStartElement(ElementShowMinutes);
   writer.WriteValue(_showMinutes);
   writer.WriteEndElement();

   writer.WriteStartElement(ElementInternationalTransparencyPercent);
   writer.WriteValue(_internationalTransparencyPercent);
   writer.WriteEndElement();

   writer.WriteStartElement(ElementCountryTransparencyPercent);
   writer.WriteValue(_countryTransparencyPercent);
   writer.WriteEndElement();

   writer.WriteStartElement(ElementDrawInternationalZones);
   writer.WriteValue(_drawInternationalZones);
   writer.WriteEndElement();

   writer.WriteStartElement(ElementDrawCountryZones);
   writer.WriteValue(_drawCountryZones);
   writer.WriteEndElement();

   writer.WriteStartElement(ElementNextCutover);
   writer.WriteValue(_nextCutover.Ticks);
   writer.WriteEndElement();

   SaveBaseSettings(writer);
  }

  /// <summary>
  /// Assigns fields directly, bypassing the setters, so loading does not mark the image dirty.
  /// Elements not named here go to the base class.
  /// </summary>
  public override void LoadElement(string element, string value)
  {
   switch (element)
   {
    case ElementStripe1Color:
     _stripe1Color = Color.FromArgb(Convert.ToInt32(value));
     break;

    case ElementStripe2Color:
     _stripe2Color = Color.FromArgb(Convert.ToInt32(value));
     break;

    case ElementStripe3Color:
     _stripe3Color = Color.FromArgb(Convert.ToInt32(value));
     break;

    case ElementStripe4Color:
     _stripe4Color = Color.FromArgb(Convert.ToInt32(value));
     break;

    case ElementStripeSpecialColor:
     _stripeSpecialColor = Color.FromArgb(Convert.ToInt32(value));
     break;

    case ElementMainColor:
     _mainColor = Color.FromArgb(Convert.ToInt32(value));
     break;

    case ElementTextColor:
     _textColor = Color.FromArgb(Convert.ToInt32(value));
     break;

    case ElementInternationalTransparencyPercent:
     _internationalTransparencyPercent = Convert.ToInt32(value);
     break;

    case ElementCountryTransparencyPercent:
     _countryTransparencyPercent = Convert.ToInt32(value);
     break;

    case ElementDrawInternationalZones:
     _drawInternationalZones = Convert.ToBoolean(value);
     break;

    case ElementDrawCountryZones:
     _drawCountryZones = Convert.ToBoolean(value);
     break;

    case ElementDrawLines:
     _drawLines = Convert.ToBoolean(value);
     break;

    case ElementShowMinutes:
     _showMinutes = Convert.ToBoolean(value);
     break;

    case ElementNextCutover:
     _nextCutover = new DateTime(Convert.ToInt64(value));
     break;

    default:
     BaseLoadElement(element, value);
     break;
   }
  }

  #endregion Settings

  /// <summary>
  /// Created on first access and then reused for the life of the layer.
  /// </summary>
  public override LayerSettingsBase SettingsControl
  {
   get
   {
    if (_settingsControl == null)
    {
     _settingsControl = new LayerSettingsTimezones(this);
    }

    return _settingsControl;
   }
  }

  /// <summary>
  /// Draws nothing if the cache file is missing; PrepareToRender is what creates it.
  /// </summary>
  public override void Render(Image renderImage, Graphics renderGraphics, ExclusiveRectangleList exclusiveRectangleList)
  {
   if (File.Exists(_currentImagePath) == true)
   {
    using (Image bmp = Image.FromFile(_currentImagePath))
    {
     renderGraphics.DrawImage(bmp, 0, 0, Width, Height);
    }

    using (Brush textBrush = new SolidBrush(_textColor))
    {
     using (Font renderFont = new Font(SystemFonts.MessageBoxFont.FontFamily, UserSettings.Settings.FontSize, FontStyle.Bold, SystemFonts.MessageBoxFont.Unit, SystemFonts.MessageBoxFont.GdiCharSet, SystemFonts.MessageBoxFont.GdiVerticalFont))
     {
      // Labels line up with the legend boxes. Label k starts at interval/2 + k*interval, which is
      // the left edge of the stripe for offset -11 + k; for example, hours -11 lands on the second
      // stripe at x = interval/2.
      float markInterval = (float)Width / 24;
      float markX = markInterval / 2.0F;

      StringFormat sf = new StringFormat();
      sf.Alignment = StringAlignment.Center;
      sf.LineAlignment = StringAlignment.Center;
      sf.Trimming = StringTrimming.EllipsisCharacter;

      string format;

      if (_showMinutes == true)
      {
       format = "HH:mm";
      }
      else
      {
       format = "HH";
      }

      // 24 labels, for offsets -11 through 12. The last rectangle runs past the right edge, so
      // Width is passed to DrawStringHorizontalWrap.
      for (int hours = -11; hours <= 12; hours++)
      {
       // Each label shows RenderDateTime shifted by that stripe's offset in hours.
       DateTime currentTime = RenderDateTime.AddHours(hours);
       string stampLabel = currentTime.ToString(format);
       RectangleF layoutRect = new RectangleF(markX + LegendXMargin, LegendXMargin, markInterval - (LegendXMargin * 2), LegendYSize);
       // The shadow is a black copy one pixel down-right, drawn first so the colored text lies on
       // top.
       if (UserSettings.Settings.TextShadow)
       {
        RectangleF newRect = layoutRect;
        newRect.X = newRect.X + 1;
        newRect.Y = newRect.Y + 1;
        Utils.DrawStringHorizontalWrap(stampLabel, renderFont, Brushes.Black, newRect, sf, renderGraphics, Width);
       }

       Utils.DrawStringHorizontalWrap(stampLabel, renderFont, textBrush, layoutRect, sf, renderGraphics, Width);
       markX += markInterval;
      }

      sf.Dispose();
     }
    }
   }
  }

  /// <summary>
  /// Returns zone id to key color from the XML file. An empty or missing id is skipped, and a
  /// repeated id makes Add throw.
  /// </summary>
  Dictionary<string, Color> GetSourceMap()
  {
   Dictionary<string, Color> values = new Dictionary<string, Color>();

   XmlReaderSettings rs = new XmlReaderSettings();
   rs.CheckCharacters = true;
   rs.CloseInput = true;
   rs.ConformanceLevel = ConformanceLevel.Document;
   rs.IgnoreComments = true;
   rs.IgnoreWhitespace = true;
   using (XmlReader reader = XmlReader.Create(_timezoneXmlPath, rs))
   {
    while (reader.Read() == true)
    {
     if (reader.Name == MapElementZone && reader.IsStartElement() == true)
     {
      string id = reader.GetAttribute(MapAttributeId);
      // The attribute is a full ARGB integer. The alpha must therefore match the color map pixels
      // too, since merging compares complete ARGB values.
      Color color = Color.FromArgb(Convert.ToInt32(reader.GetAttribute(MapAttributeColor)));

      if (string.IsNullOrEmpty(id) == false)
      {
       values.Add(id, color);
      }
     }
    }
   }

   return values;
  }
 }
}
