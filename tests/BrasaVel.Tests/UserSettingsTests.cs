/*
 * Checks that layer settings survive a save and load of the settings file, and that the old
 * program's registry values are imported, with each import reapplying them.
 */
using System;
using System.Drawing;
using System.IO;

using Microsoft.Win32;
using Xunit;

namespace BrasaVel.Tests
{
 public class UserSettingsTests
 {
  [Fact]
  public void SettingsComeBackAfterARestart()
  {
   string root = Helpers.NewRoot();
   string path = Path.Combine(root, "Settings.xml");
   LayerTimezones layer = Helpers.NewLayer(root);
   layer.ShowMinutes = true;
   layer.MainColor = Color.Red;
   layer.CountryTransparencyPercent = 40;
   // Preparing first gives the layer a size and a next cutover to save.
   layer.PrepareToRender(720, 360, Helpers.January, false, new ExclusiveRectangleList());
   UserSettings.Settings.Save(path, new LayerBase[] { layer });

   LayerTimezones loaded = new LayerTimezones(root);
   Assert.False(UserSettings.Settings.Load(Path.Combine(root, "None.xml"), new LayerBase[] { loaded }));
   Assert.True(UserSettings.Settings.Load(path, new LayerBase[] { loaded }));
   // Enabled comes back from the file although this layer was never given a theme.
   Assert.True(loaded.Enabled);
   Assert.True(loaded.ShowMinutes);
   Assert.Equal(Color.Red.ToArgb(), loaded.MainColor.ToArgb());
   Assert.Equal(40, loaded.CountryTransparencyPercent);
   // A prepare at the saved size an hour later does not redraw, while one past the saved March 8
   // cutover does, so both values came back.
   Assert.False(Helpers.Redraws(loaded, root, 720, 360, Helpers.January.AddHours(1)));
   Assert.True(Helpers.Redraws(loaded, root, 720, 360, new DateTime(2026, 3, 9, 0, 0, 0, DateTimeKind.Utc)));
  }

  [Fact]
  public void FirstStartImportsTheOldProgramsSettings()
  {
   LayerTimezones layer = new LayerTimezones(Helpers.NewRoot());
   try
   {
    using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Desktate"))
    {
     key.SetValue("DrawZones", 1);
     // The test expects 0x0000FF to read back as red.
     key.SetValue("ColorZones", 0x0000FF);
    }
    UserSettings.Settings.ImportDesktateSettings(new LayerBase[] { layer });
    Assert.True(layer.Enabled);
    Assert.Equal(Color.Red.ToArgb(), layer.MainColor.ToArgb());

    using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Desktate"))
    {
     key.SetValue("DrawZones", 0);
    }
    UserSettings.Settings.ImportDesktateSettings(new LayerBase[] { layer });
    Assert.False(layer.Enabled);
   }
   finally
   {
    // The key is removed even if an assertion fails; false stops a throw when the key is already
    // gone.
    Registry.CurrentUser.DeleteSubKeyTree(@"Software\Desktate", false);
   }
  }
 }
}
