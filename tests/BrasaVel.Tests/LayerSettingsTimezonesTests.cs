/*
 * Checks that the settings panel's controls write straight to the time-zone layer and make its
 * next prepare redraw.
 */
using System.Linq;
using System.Windows.Forms;

using Xunit;

namespace BrasaVel.Tests
{
 public class LayerSettingsTimezonesTests
 {
  [Fact]
  public void PanelChangesTheLayerAndItsPicture()
  {
   string root = Helpers.NewRoot();
   LayerTimezones layer = Helpers.NewLayer(root);
   layer.PrepareToRender(720, 360, Helpers.January, false, new ExclusiveRectangleList());

   // Controls[0] is the flow panel; the last number box is the country transparency, which is
   // added after the international one.
   Control.ControlCollection controls = layer.SettingsControl.Controls[0].Controls;
   controls.OfType<CheckBox>().Single(box => box.Text == "Draw lines").Checked = false;
   controls.OfType<NumericUpDown>().Last().Value = 20;

   Assert.False(layer.DrawLines);
   Assert.Equal(20, layer.CountryTransparencyPercent);
   Assert.True(Helpers.Redraws(layer, root, 720, 360, Helpers.January));
  }
 }
}
