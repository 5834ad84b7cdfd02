using System.Collections.Generic;
using System.Drawing;

namespace BrasaVel
{
 /// <summary>
 /// The screen rectangles that the layers reserve in one frame.
 /// </summary>
 public class ExclusiveRectangleList : List<Rectangle>
 {
 }
}
