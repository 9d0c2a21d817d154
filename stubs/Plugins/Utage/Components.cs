// Stand-in for Utage scenario engine components the game's scripts reference: the character grey-out
// controller (namespace Utage) and the template UI's main game screen (global namespace). They hold state only.
using System.Collections.Generic;
using UnityEngine;

namespace Utage
{
    public class AdvCharacterGrayOutContoller : MonoBehaviour
    {
        public List<string> NoGrayoutCharacters { get; set; } = new List<string>();
    }
}

public class UtageUguiMainGame : MonoBehaviour
{
}
