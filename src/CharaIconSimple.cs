/*
 * Exposes the text label where a character icon's name is written.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharaIconSimple : MonoBehaviour
{
	public Text IconName;
}
