using System;
using System.Drawing;
using System.Xml;

namespace BrasaVel
{
 /// <summary>
 /// Base of the map's layers: the size and time of the last frame prepared, and the settings that
 /// every layer keeps.
 /// </summary>
 public abstract class LayerBase
 {
  const string ElementEnabled = "Enabled";
  const string ElementWidth = "Width";
  const string ElementHeight = "Height";

  /// <summary>
  /// order places the layer among the layers; with one layer in this program nothing reads it.
  /// </summary>
  public LayerBase(int order, string displayName, string elementName, string settingsRoot)
  {
   _displayName = displayName;
   _elementName = elementName;
  }

  string _displayName;
  public string DisplayName
  {
   get
   {
    return _displayName;
   }
  }

  string _elementName;
  public string ElementName
  {
   get
   {
    return _elementName;
   }
  }

  bool _enabled;
  public bool Enabled
  {
   get
   {
    return _enabled;
   }
   set
   {
    _enabled = value;
   }
  }

  int _width;
  public int Width
  {
   get
   {
    return _width;
   }
  }

  int _height;
  public int Height
  {
   get
   {
    return _height;
   }
  }

  DateTime _renderDateTime;
  public DateTime RenderDateTime
  {
   get
   {
    return _renderDateTime;
   }
  }

  public abstract void LoadDesktateSettings(Microsoft.Win32.RegistryKey desktateKey);

  public abstract void ConfigureTheme(EarthTheme theme);

  public virtual void PrepareToRender(int width, int height, DateTime dateTime, bool forceUpdate, ExclusiveRectangleList exclusiveRectangleList)
  {
   _width = width;
   _height = height;
   _renderDateTime = dateTime;
  }

  public abstract void Render(Image renderImage, Graphics renderGraphics, ExclusiveRectangleList exclusiveRectangleList);

  public abstract LayerSettingsBase SettingsControl { get; }

  public abstract void Save(XmlWriter writer);

  public abstract void LoadElement(string element, string value);

  protected void SaveBaseSettings(XmlWriter writer)
  {
   writer.WriteStartElement(ElementEnabled);
   writer.WriteValue(_enabled);
   writer.WriteEndElement();

   writer.WriteStartElement(ElementWidth);
   writer.WriteValue(_width);
   writer.WriteEndElement();

   writer.WriteStartElement(ElementHeight);
   writer.WriteValue(_height);
   writer.WriteEndElement();
  }

  /// <summary>
  /// Reads back what SaveBaseSettings writes; other elements are ignored.
  /// </summary>
  protected void BaseLoadElement(string element, string value)
  {
   switch (element)
   {
    case ElementEnabled:
     _enabled = Convert.ToBoolean(value);
     break;

    case ElementWidth:
     _width = Convert.ToInt32(value);
     break;

    case ElementHeight:
     _height = Convert.ToInt32(value);
     break;
   }
  }
 }
}
