using System.Collections.Generic;
using System.IO;
using System.Xml;

using Microsoft.Win32;
using PublicDomain.ZoneInfo;

namespace BrasaVel
{
 /// <summary>
 /// The program's settings, and the settings file that holds each layer's own.
 /// </summary>
 public class UserSettings
 {
  const string ElementSettings = "Settings";
  const string DesktateKey = @"Software\Desktate";

  static UserSettings _settings = new UserSettings();
  public static UserSettings Settings
  {
   get
   {
    return _settings;
   }
  }

  float _fontSize = 10;
  public float FontSize
  {
   get
   {
    return _fontSize;
   }
   set
   {
    _fontSize = value;
   }
  }

  bool _textShadow = true;
  public bool TextShadow
  {
   get
   {
    return _textShadow;
   }
   set
   {
    _textShadow = value;
   }
  }

  bool _timezoneDatabaseLoaded;

  public void LoadTimezoneDatabase()
  {
   if (_timezoneDatabaseLoaded)
   {
    return;
   }

   Database.Load();
   _timezoneDatabaseLoaded = true;
  }

  /// <summary>
  /// Hands each child of a layer's element to the layer's LoadElement. Returns false when the file
  /// does not exist.
  /// </summary>
  public bool Load(string path, IEnumerable<LayerBase> layers)
  {
   if (!File.Exists(path))
   {
    return false;
   }

   XmlDocument document = new XmlDocument();
   document.Load(path);
   foreach (LayerBase layer in layers)
   {
    XmlNode layerNode = document.DocumentElement[layer.ElementName];
    if (layerNode != null)
    {
     foreach (XmlNode child in layerNode.ChildNodes)
     {
      if (child.NodeType == XmlNodeType.Element)
      {
       layer.LoadElement(child.Name, child.InnerText);
      }
     }
    }
   }

   return true;
  }

  public void Save(string path, IEnumerable<LayerBase> layers)
  {
   XmlWriterSettings ws = new XmlWriterSettings();
   ws.Indent = true;
   using (XmlWriter writer = XmlWriter.Create(path, ws))
   {
    writer.WriteStartElement(ElementSettings);
    foreach (LayerBase layer in layers)
    {
     writer.WriteStartElement(layer.ElementName);
     layer.Save(writer);
     writer.WriteEndElement();
    }
    writer.WriteEndElement();
   }
  }

  /// <summary>
  /// Imports the old program's settings from the registry, where its key exists.
  /// </summary>
  public void ImportDesktateSettings(IEnumerable<LayerBase> layers)
  {
   using (RegistryKey key = Registry.CurrentUser.OpenSubKey(DesktateKey))
   {
    if (key == null)
    {
     return;
    }

    foreach (LayerBase layer in layers)
    {
     layer.LoadDesktateSettings(key);
    }
   }
  }
 }
}
