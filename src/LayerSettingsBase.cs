using System.Windows.Forms;

namespace BrasaVel
{
 /// <summary>
 /// Base of a layer's settings panel.
 /// </summary>
 public class LayerSettingsBase : UserControl
 {
 }
}
