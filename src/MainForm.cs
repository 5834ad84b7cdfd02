/*
 * Builds the main window and loads the layers' settings from a per-user application-data folder,
 * importing the old registry settings when no file exists yet. A right-hand side panel holds a
 * theme drop-down and each layer's settings panel, and the map fills the rest. A one-second timer
 * redraws the map by passing one fresh bitmap, graphics and exclusive-rectangle list through every
 * enabled layer in list order. The settings are written back when the form closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BrasaVel
{
 /// <summary>
 /// The main window: the map, rendered by the enabled layers every second, and beside it the theme
 /// choice and each layer's settings panel.
 /// </summary>
 public class MainForm : Form
 {
  const string SettingsFileName = "Settings.xml";

  List<LayerBase> _layers = new List<LayerBase>();
  string _settingsPath;
  PictureBox _map = new PictureBox();
  Timer _renderTimer = new Timer();

  public MainForm()
  {
   string settingsRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BrasaVel");
   // The folder is created if absent so that Save on closing can write the file; an existing
   // folder is left as it is.
   Directory.CreateDirectory(settingsRoot);
   _settingsPath = Path.Combine(settingsRoot, SettingsFileName);

   _layers.Add(new LayerTimezones(settingsRoot));
   // Load returns false only when the file does not exist, and only then are the old program's
   // registry settings imported.
   if (!UserSettings.Settings.Load(_settingsPath, _layers))
   {
    UserSettings.Settings.ImportDesktateSettings(_layers);
   }

   Text = "BrasaVel";
   ClientSize = new Size(1080, 540);

   FlowLayoutPanel side = new FlowLayoutPanel();
   side.Dock = DockStyle.Right;
   side.Width = 240;
   side.FlowDirection = FlowDirection.TopDown;
   side.WrapContents = false;
   side.AutoScroll = true;

   ComboBox themes = new ComboBox();
   themes.DropDownStyle = ComboBoxStyle.DropDownList;
   foreach (object theme in Enum.GetValues(typeof(EarthTheme)))
   {
    themes.Items.Add(theme);
   }
   // The list starts with nothing selected, so the layers keep their current theme until the user
   // picks one.
   themes.SelectedIndexChanged += (sender, e) =>
   {
    foreach (LayerBase layer in _layers)
    {
     layer.ConfigureTheme((EarthTheme)themes.SelectedItem);
    }
   };
   side.Controls.Add(themes);

   foreach (LayerBase layer in _layers)
   {
    Label name = new Label();
    name.Text = layer.DisplayName;
    name.AutoSize = true;
    side.Controls.Add(name);
    layer.SettingsControl.Size = new Size(210, 480);
    side.Controls.Add(layer.SettingsControl);
   }

   _map.Dock = DockStyle.Fill;
   _map.BackColor = Color.Black;
   Controls.Add(_map);
   Controls.Add(side);

   _renderTimer.Interval = 1000;
   _renderTimer.Tick += (sender, e) => RenderMap();
   _renderTimer.Start();

   FormClosing += (sender, e) => UserSettings.Settings.Save(_settingsPath, _layers);
  }

  void RenderMap()
  {
   int width = _map.ClientSize.Width;
   int height = _map.ClientSize.Height;
   // A minimised window reports a zero size, and Bitmap rejects a zero dimension, so that tick is
   // skipped.
   if (width == 0 || height == 0)
   {
    return;
   }

   Bitmap bitmap = new Bitmap(width, height);
   ExclusiveRectangleList exclusiveRectangleList = new ExclusiveRectangleList();
   using (Graphics graphics = Graphics.FromImage(bitmap))
   {
    foreach (LayerBase layer in _layers)
    {
     if (layer.Enabled)
     {
      layer.PrepareToRender(width, height, DateTime.UtcNow, false, exclusiveRectangleList);
      layer.Render(bitmap, graphics, exclusiveRectangleList);
     }
    }
   }

   // The old image is disposed only after the new one is shown, so the PictureBox never paints a
   // disposed bitmap.
   Image previous = _map.Image;
   _map.Image = bitmap;
   previous?.Dispose();
  }
 }
}
