/*
 * Exposes a button's title text and icon image; SubMenuCartoon fills titleName.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonData : MonoBehaviour
{
    #region SerializeField
    [SerializeField] public Text titleName;
    [SerializeField] public Image titleIcon;
    #endregion
}
