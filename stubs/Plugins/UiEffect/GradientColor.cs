// Stand-in for the UiEffect package's GradientColor (a uGUI vertex-gradient effect): holds the two colours
// the game sets; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace UiEffect
{
    public class GradientColor : BaseMeshEffect
    {
        public Color colorTop = Color.white;
        public Color colorBottom = Color.black;
    }
}
