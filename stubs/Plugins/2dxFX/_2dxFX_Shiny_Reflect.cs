// Stand-in for the 2DxFX shader effect component _2dxFX_Shiny_Reflect: nothing is drawn; the game only
// switches it on and off (enabled).
using UnityEngine;

public class _2dxFX_Shiny_Reflect : MonoBehaviour
{
}
