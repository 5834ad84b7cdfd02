/*
 * Builds a scrolling top-down column of controls that edit a time-zone layer: check boxes for
 * on/off options, colour buttons that open a colour dialog, and 0 to 100 number boxes for the
 * transparencies. Each Add helper takes the control's starting value and an action that writes
 * back to the layer. A change therefore reaches the layer's property as soon as the control
 * reports it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BrasaVel
{
 /// <summary>
 /// The time-zone layer's settings panel. Each control starts at the layer's value and writes a
 /// change straight to the layer's property.
 /// </summary>
 public class LayerSettingsTimezones : LayerSettingsBase
 {
  LayerTimezones _layer;
  FlowLayoutPanel _panel = new FlowLayoutPanel();

  public LayerSettingsTimezones(LayerTimezones layer)
  {
   _layer = layer;
   _panel.Dock = DockStyle.Fill;
   _panel.FlowDirection = FlowDirection.TopDown;
   // Turning off wrapping and turning on AutoScroll keep a single column that scrolls when the
   // panel is shorter than its controls.
   _panel.WrapContents = false;
   _panel.AutoScroll = true;
   Controls.Add(_panel);

   AddCheckBox("Draw lines", _layer.DrawLines, value => _layer.DrawLines = value);
   AddCheckBox("Show minutes", _layer.ShowMinutes, value => _layer.ShowMinutes = value);
   AddCheckBox("Draw international zones", _layer.DrawInternationalZones, value => _layer.DrawInternationalZones = value);
   AddCheckBox("Draw country zones", _layer.DrawCountryZones, value => _layer.DrawCountryZones = value);
   AddColorButton("Text", _layer.TextColor, value => _layer.TextColor = value);
   AddColorButton("Stripe 1", _layer.Stripe1Color, value => _layer.Stripe1Color = value);
   AddColorButton("Stripe 2", _layer.Stripe2Color, value => _layer.Stripe2Color = value);
   AddColorButton("Stripe 3", _layer.Stripe3Color, value => _layer.Stripe3Color = value);
   AddColorButton("Stripe 4", _layer.Stripe4Color, value => _layer.Stripe4Color = value);
   AddColorButton("Special stripe", _layer.StripeSpecialColor, value => _layer.StripeSpecialColor = value);
   AddColorButton("Main", _layer.MainColor, value => _layer.MainColor = value);
   AddNumber("International transparency %", _layer.InternationalTransparencyPercent, value => _layer.InternationalTransparencyPercent = value);
   AddNumber("Country transparency %", _layer.CountryTransparencyPercent, value => _layer.CountryTransparencyPercent = value);
  }

  void AddCheckBox(string text, bool value, Action<bool> apply)
  {
   CheckBox box = new CheckBox();
   box.Text = text;
   box.AutoSize = true;
   // The starting value is set before the handler is attached, so building the panel writes
   // nothing back to the layer.
   box.Checked = value;
   box.CheckedChanged += (sender, e) => apply(box.Checked);
   _panel.Controls.Add(box);
  }

  void AddColorButton(string text, Color value, Action<Color> apply)
  {
   Button button = new Button();
   button.Text = text;
   button.Width = 150;
   // The button's BackColor holds the current colour; the dialog opens on it, and it is updated on
   // each accepted pick.
   button.BackColor = value;
   button.Click += (sender, e) =>
   {
    using (ColorDialog dialog = new ColorDialog())
    {
     dialog.Color = button.BackColor;
     // A cancelled dialog leaves both the button and the layer unchanged.
     if (dialog.ShowDialog(this) == DialogResult.OK)
     {
      button.BackColor = dialog.Color;
      apply(dialog.Color);
     }
    }
   };
   _panel.Controls.Add(button);
  }

  void AddNumber(string text, int value, Action<int> apply)
  {
   Label label = new Label();
   label.Text = text;
   label.AutoSize = true;
   _panel.Controls.Add(label);

   NumericUpDown number = new NumericUpDown();
   // The range is set before Value because NumericUpDown throws when Value falls outside it, so
   // the layer's percentage must be 0 to 100 here.
   number.Minimum = 0;
   number.Maximum = 100;
   number.Value = value;
   number.ValueChanged += (sender, e) => apply((int)number.Value);
   _panel.Controls.Add(number);
  }
 }
}
