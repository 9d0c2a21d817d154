// Stand-in for the Unity engine's UI mesh effects (UnityEngine.UI BaseMeshEffect, Shadow,
// Outline): they hold their colour; no mesh is built.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour
    {
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Outline : Shadow
    {
    }
}
