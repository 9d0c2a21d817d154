// What the Home prefab held beyond the fill rule: its background layers (mListBg: the schedule background,
// then the layer the home characters stand on).
using System.Collections.Generic;
using System.Linq;
using BL;
using UnityEngine;

namespace Host
{
    public partial class GameHost
    {
        static readonly bool homeHolds = Hold<Home>(home => Set(home, "mListBg", Enumerable.Range(0, 2).Select(i => Layer(home.transform, "Bg" + i)).ToList()));

        static Transform Layer(Transform parent, string name)
        {
            var layer = new GameObject(name).transform;
            layer.SetParent(parent, false);
            return layer;
        }
    }
}
